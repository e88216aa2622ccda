/*
 * Base for buttons inside a window. It subscribes to its required Button on Awake, unsubscribes on
 * destroy, and forwards a click to the subclass only while the owning window has focus.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Windows.Components
{
    [RequireComponent(typeof(Button))]
    public abstract class AbstractButtonView : AbstractWindowInternalBehaviour
    {
        protected Button button;

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnButtonClick);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            if(window.IsFocus)
                OnButtonClickInternal();
        }

        protected abstract void OnButtonClickInternal();

    }
}
