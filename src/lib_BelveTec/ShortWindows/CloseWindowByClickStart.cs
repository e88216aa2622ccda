/*
 * While enabled, listens to NavigationInput.OnStart and closes this window by its ID through
 * WindowsAggregator; subclasses can override OnGetKeyDown. Injection must happen before OnEnable,
 * since Init dereferences NavigationInput.
 */
using Windows.Core;
using Zenject;

namespace lib_BelveTec.ShortWindows
{
    public class CloseWindowByClickStart : AbstractWindowInternalBehaviour
    {
        protected INavigationInput NavigationInput;

        [Inject]
        private void Inject(INavigationInput navInput)
        {
            NavigationInput = navInput;
        }

        private void Init()
        {
            NavigationInput.OnStart += OnGetKeyDown;
        }

        private void OnEnable() => Init();
        private void OnDisable()
        {
            NavigationInput.OnStart -= OnGetKeyDown;
        }

        protected virtual void OnGetKeyDown()
        {
            WindowsAggregator.CloseWindow(window.ID);
        }
    }
}
