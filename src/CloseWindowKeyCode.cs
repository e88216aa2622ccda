/*
 * Closes the enclosing window by its ID when the base key-down hook fires.
 */
using Windows.Components;
using Windows.Core;

public class CloseWindowKeyCode : AbstractKeyCodeView
{
    protected override void OnGetKeyDown() => WindowsAggregator.CloseWindow(window.ID);
}
