/*
 * Ties a required Toggle to a window: switching it on opens the window, optionally closing the
 * previous one, and switching it off closes the window. The listener lives from Awake to
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Windows.Core;

namespace Windows.Components
{
    [RequireComponent(typeof(Toggle))]
    public class ControlWindowVisibleToggle : MonoBehaviour
    {
        [SerializeField] private WindowAsset window;
        [SerializeField] private bool isNeedClosePrevOnOpen;
        private Toggle _toggle;

        private void Awake()
        {
            _toggle = GetComponent<Toggle>();
            _toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }

        private void OnDestroy()
        {
            _toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
        }

        /// <summary>
        /// This handler also runs when isOn is changed from code, because the Toggle raises
        /// onValueChanged for those changes too.
        /// </summary>
        private void OnToggleValueChanged(bool isOn)
        {
            if(isOn)
                WindowsAggregator.SetWindow(window.ID, isNeedClosePrevOnOpen);
            else
                WindowsAggregator.CloseWindow(window.ID);
        }
    }
}
