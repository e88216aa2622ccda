// Stand-in for UnityEngine's RectTransformUtility (UnityEngine.UIModule): only what src/ uses.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // Screen pixels to the rect's local space: through the camera's projection, or 1:1 for an overlay
        // (no camera).
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
