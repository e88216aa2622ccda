/*
 * Extension methods that convert between screen, normalized, viewport, world and canvas-local
 * positions through the canvas's worldCamera. Most of them assign Camera.main to the canvas
 * through SetCameraToMain when no worldCamera is set.
 */
using UnityEngine;

public static class CanvasExtentions
{
    /// <summary>
    /// The given point is passed unchanged as the screen point. The method returns the matching
    /// local point inside rect, widened to a Vector3 with z equal to 0.
    /// </summary>
    public static Vector3 GetWorldPositionFromNormalized(this Canvas canvas, RectTransform rect, Vector2 normalizedPosition)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, normalizedPosition, canvas.worldCamera, out var worldPosition);

        return worldPosition;
    }
    
    /// <summary>
    /// Each component is clamped to 0..1 and scaled by the display size. For example, on a
    /// 1920x1080 display the input (0.5, 2) becomes the screen point (960, 1080).
    /// </summary>
    public static Vector3 GetWorldPositionFromNormalized(this Canvas canvas, Vector2 normalizedPosition)
    {
        var screenPosition = canvas.renderingDisplaySize;
        screenPosition = new Vector2
        {
            x = screenPosition.x * Mathf.Clamp01(normalizedPosition.x),
            y = screenPosition.y * Mathf.Clamp01(normalizedPosition.y)
        };

        return canvas.GetWorldPositionFromScreen(screenPosition);
    }

    public static Vector3 GetWorldPositionFromScreen(this Canvas canvas, Vector2 screenPosition)
    {
        // The camera fallback is written into the canvas, so it persists for later calls.
        if (!canvas.worldCamera)
            canvas.SetCameraToMain();
        
        var position = canvas.worldCamera.ScreenToWorldPoint(screenPosition);
        // Depth is dropped so that the result always lies on the z = 0 plane.
        position.z = 0;
        return position;
    }

    public static Vector2 GetWorldPositionFromViewport(this Canvas canvas, Vector2 viewportPosition)
    {
        if (!canvas.worldCamera)
            canvas.SetCameraToMain();

        var position = canvas.worldCamera.ViewportToWorldPoint(viewportPosition);
        position.z = 0;
        return position;
    }

    /// <summary>
    /// This method has no camera fallback. The world point goes to viewport space and is then
    /// offset so that the rect centre is the origin. For example, a sizeDelta of 800x600 and a
    /// viewport point of (0.75, 0.5) give (200, 0).
    /// </summary>
    public static Vector2 GetCanvasPositionFromWorld(this Canvas canvas, RectTransform canvasRect, Vector2 worldPosition)
    {
        var v = canvas.worldCamera.WorldToViewportPoint (worldPosition);
        return new Vector2 (
                v.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f,
                v.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
    }

    public static void SetCameraToMain(this Canvas canvas)
    {
        canvas.worldCamera = Camera.main;
    }
}
