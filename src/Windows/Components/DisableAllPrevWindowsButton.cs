/*
 * On a click while its window has focus, asks the aggregator to disable all previous windows.
 */
using Windows.Core;

namespace Windows.Components
{
    public class DisableAllPrevWindowsButton : AbstractButtonView
    {
        protected override void OnButtonClickInternal()
        {
            WindowsAggregator.DisableAllPrevWindows();
        }
    }
}
