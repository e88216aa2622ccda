/*
 * Scroll helpers that keep a child visible in a ScrollRect: EnsureVisibility moves the content
 * directly in anchored space, while IsShiftNeededToBeVisible only computes a new world content
 * position and reports whether one is needed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace lib_BelveTec.ShortWindows
{
    public static class Extension_ScrollRect
    {
        /// <summary>
        /// Works in the content's anchored space with the child's pivot at its top edge. If both
        /// edges are outside, the bottom adjustment wins. E.g. viewport 300, content y 0, child top
        /// -350, height 50: the bottom is -400, below -300, so content shifts by 100 + 25 = 125.
        /// </summary>
        public static void EnsureVisibility(this ScrollRect scrollRect, RectTransform child, float padding = 0.0f)
        {
            var viewportHeight = scrollRect.viewport.rect.height;
            var contentPosition = scrollRect.content.anchoredPosition;
            var childPositionUp = child.anchoredPosition.y;
            var childPositionDown = childPositionUp - child.rect.height;
            // Visible band in content space: e.g. content y 100, viewport 300, padding 10 gives
            // -110 down to -390.
            var scrollRectMaxShowPosition = -contentPosition.y - padding;
            var scrollRectMinShowPosition = -contentPosition.y - viewportHeight + padding;
            var changeViewOffset = 0.0f;
            if (childPositionUp > scrollRectMaxShowPosition)
            {
                // E.g. content y 100, padding 0, child top -50, height 40: offset is -100 + 50 -
                // 20 = -70, so content y becomes 30.
                changeViewOffset = scrollRectMaxShowPosition - childPositionUp - child.rect.height / 2;
            }

            if (childPositionDown < scrollRectMinShowPosition)
            {
                changeViewOffset = scrollRectMinShowPosition - childPositionDown + child.rect.height / 2;
            }

            // When neither edge is outside, the offset is 0 and the position is reassigned
            // unchanged.
            contentPosition.y = contentPosition.y + changeViewOffset;
            scrollRect.content.anchoredPosition = contentPosition;
        }

        public static bool IsShiftNeededToBeVisible
            (this ScrollRect scrollRect, RectTransform child, out Vector2 newScrollRectContentPosition)
        {
            newScrollRectContentPosition = scrollRect.content.transform.position;

            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 0
            // gives bottom edges and index 1 top edges in the Up and Down variables.
            var boundScroll = new Vector3[4];
            scrollRect.viewport.GetWorldCorners(boundScroll);

            var scrollAreaBoundsUp = boundScroll[0].y;
            var scrollAreaBoundsDown = boundScroll[1].y;

            child.GetWorldCorners(boundScroll);

            var childBoundsUp = boundScroll[0].y;
            var childBoundsDown = boundScroll[1].y;

            var isShiftNeeded = false;

            // E.g. viewport 100 to 400, child 60 to 110: content moves up 40; a child taller than
            // the viewport gets both shifts added.
            if (childBoundsUp < scrollAreaBoundsUp)
            {
                newScrollRectContentPosition.y += (scrollAreaBoundsUp - childBoundsUp);
                isShiftNeeded = true;
            }

            if (childBoundsDown > scrollAreaBoundsDown)
            {
                newScrollRectContentPosition.y += (scrollAreaBoundsDown - childBoundsDown);
                isShiftNeeded = true;
            }

            return isShiftNeeded;
        }
    }
}
