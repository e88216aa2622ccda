/*
 * On a click while focused, closes the window this button belongs to, by its ID.
 */
using UnityEngine;
using Windows.Core;

namespace Windows.Components
{
    public class CloseWindowButton : AbstractButtonView
    {
        protected override void OnButtonClickInternal()
        {
            WindowsAggregator.CloseWindow(window.ID);
        }
    }
}
