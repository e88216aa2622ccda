/*
 * Opens a window when the key is pressed, by default after disabling all previous windows. With
 * OneOff set, only the first press acts.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Windows.Core;

namespace Windows.Components
{
    public class OpenWindowKeyCode : AbstractKeyCodeView
    {
        [SerializeField] 
        [FormerlySerializedAs("window")] 
        private WindowAsset assetWindow;
        
        [SerializeField] private bool isNeedClosePrev;
        [SerializeField] private bool IsCloseAllPrevs = true;
        [SerializeField] private bool OneOff;
        private bool IsPressed;
        protected override async void OnGetKeyDown()
        {
            if(OneOff && IsPressed)
                return;

            // IsPressed is never cleared here, so a OneOff view acts once in its lifetime.
            IsPressed = true;
            
            if (IsCloseAllPrevs)
            {
                WindowsAggregator.DisableAllPrevWindows();
            }
            // The close-previous flag only takes effect when the view is not already disabling all
            // previous windows.
            WindowsAggregator.SetWindow(assetWindow.ID, isNeedClosePrev && !IsCloseAllPrevs);
        }
    }
}
