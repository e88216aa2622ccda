/*
 * Base for views that react to a key while their window has focus. The trigger is either the one
 * configured key, polled each frame, or, with isAny, any key plus the confirm, cancel and start
 * navigation events. Both paths end in the subclass's OnGetKeyDown.
 */
using UnityEngine;
using Zenject;

namespace Windows.Components
{
    public abstract class AbstractKeyCodeView : AbstractWindowInternalBehaviour
    {
        [SerializeField] private bool isAny;
        [SerializeField] private KeyCode keyCode;
        /// <summary>
        /// The navigation input is stored only in isAny mode. Otherwise it stays null, and the
        /// enable and disable handlers return before touching it.
        /// </summary>
        [Inject] private void Inject(INavigationInput navInput)
        {
            if (!isAny)
                return;
            NavigationInput = navInput;
        }

        /// <summary>
        /// The handlers are added on every enable and removed on disable, so a re-enabled view
        /// gets navigation events again.
        /// </summary>
        private void OnEnable()
        {
            if (!isAny)
                return;

            NavigationInput.OnConfirm += OnNavigation;
            NavigationInput.OnCancel += OnNavigation;
            NavigationInput.OnStart += OnNavigation;
        }

        private void OnDisable()
        {
            if (!isAny)
                return;
            
            NavigationInput.OnConfirm -= OnNavigation;
            NavigationInput.OnCancel -= OnNavigation;
            NavigationInput.OnStart -= OnNavigation;
        }

        private void OnNavigation()
        {
            if (window.IsFocus)
                OnGetKeyDown();
        }
        
        private void Update()
        {
            if(!window.IsFocus)
                return;
            
            // In isAny mode any key press counts and keyCode is ignored. The returns keep Update
            // to one call per frame.
            if (isAny && Input.anyKeyDown)
            {
                OnGetKeyDown();
                return;
            }

            if (Input.GetKeyDown(keyCode))
            {
                OnGetKeyDown();
                return;
            }
        }

        protected INavigationInput NavigationInput;
        protected abstract void OnGetKeyDown();
    }
}
