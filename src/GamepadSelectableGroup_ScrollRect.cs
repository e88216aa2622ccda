/*
 * A selectable group that, when it has an active ScrollRect assigned, turns vertical navigation
 * input into scrolling of that rect at a fixed pixel speed. Reaching the top or bottom either
 * clamps or, in carousel mode, wraps to the opposite end. Without an active ScrollRect it defers
 * to the base group's scrolling. Optionally it resets the rect to its top at the end of the frame
 * in which it is enabled.
 */
using System.Collections.Generic;
using lib_BelveTec.ShortWindows;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages Selectable groups, that enable scrolling of a ScrollRect specified in the scrolledRectable field.
/// </summary>
public class GamepadSelectableGroup_ScrollRect : GamepadSelectableGroup
{
    [Header("Scrolling")]
    [SerializeField] private float scrolledPixelPerSecond = 500f;
    
    [SerializeField] private ScrollRect scrolledRectable;

    [SerializeField] private bool IsCorousel = false;

    /// <summary>
    /// Since loading menu entries are destroyed when closing the menu, scrollbar jumps to lower end when reopening the menu.
    /// This sets it to the top at the end of the opening frame
    /// </summary>
    [Tooltip("Since loading menu entries are destroyed when closing the menu, scrollbar jumps to lower end when reopening the menu. This sets it to the top at the end of the opening frame")]
    [SerializeField] private bool setToTopWhenOpened = false;

    protected override void OnEnable()
    {
        base.OnEnable();
        
        if(setToTopWhenOpened)
            StartCoroutine(DelayedSetToStart());
    }

    /// <summary>
    /// Returns false for input with no vertical part. A true return means the input was handled,
    /// even when the rect is not vertical and nothing moved.
    /// </summary>
    protected override bool Scroll(Vector2 direction){
        if(direction.y == 0f)
            return false;

        if (scrolledRectable && scrolledRectable.gameObject.activeInHierarchy) {
            // Unscaled delta time keeps the speed independent of Time.timeScale, including 0.
            // Example: 500 px/s at a 0.02 s frame moves 10 px per call.
            float vertMove = scrolledPixelPerSecond * Time.unscaledDeltaTime;

            Vector2 moveVect;
            moveVect = new Vector2();

            if (scrolledRectable.vertical && direction.y !=0)
            {
                // Downward input (y < 0) raises the content's anchored y, which shows content
                // further down.
                moveVect.y = direction.y < 0 ? vertMove : -vertMove;
            }
            
            scrolledRectable.content.anchoredPosition += moveVect;

            // In Unity a normalized position of 1 is the top and 0 the bottom; a carousel jumps to
            // the other end, and otherwise the value is clamped to the end it reached.
            if (scrolledRectable.verticalNormalizedPosition >= 1f)
            {
                scrolledRectable.verticalNormalizedPosition = IsCorousel ? 0f : 1f;
            }

            else if (scrolledRectable.verticalNormalizedPosition <= 0f)
            {
                scrolledRectable.verticalNormalizedPosition = IsCorousel ? 1f : 0f;
            }

            return true;
        }

        return base.Scroll(direction);
    }

    public void SetScrollRect(ScrollRect addedScrollRect)
    {
        scrolledRectable = addedScrollRect;
    }

    public void RemoveScrollRect(ScrollRect removedScrollRect)
    {
        if(removedScrollRect == scrolledRectable)
            scrolledRectable = null;
    }

    void SelectNextVisible()
    {
        Vector2 shiftVector;
        // Does nothing without a current selection or when that element is already visible;
        // otherwise the gap between the required and the actual content position is passed to
        // ChangeSelected as a direction.
        if(!currentSelected || !scrolledRectable.IsShiftNeededToBeVisible(currentSelected.transform as RectTransform, out shiftVector))
            return;
            
        ChangeSelected(shiftVector - scrolledRectable.content.anchoredPosition);
    }

    System.Collections.Generic.IEnumerator<WaitForEndOfFrame> DelayedSetToStart()
    {
        // The top position (1) is applied only after the end of the enabling frame, not during
        // OnEnable.
        yield return new WaitForEndOfFrame();
        scrolledRectable.verticalNormalizedPosition = 1.0f;
    }
}
