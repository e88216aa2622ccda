// Stand-in for UnityEngine.UI's ScrollRect (UnityEngine.UI): only what src/ uses.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public bool vertical { get; set; } = true;

        // 0 = content bottom at the viewport bottom, 1 = content top at the viewport top; read from where the
        // content is in the viewport's space (the ScrollRect's own rect when no viewport is set).
        public float verticalNormalizedPosition
        {
            get
            {
                if (!TryGetBounds(out var viewMin, out var viewSize, out var contentMin, out var contentSize))
                {
                    return 0f;
                }
                if (contentSize <= viewSize)
                {
                    return viewMin > contentMin ? 1f : 0f;
                }
                return (viewMin - contentMin) / (contentSize - viewSize);
            }
            set
            {
                if (!TryGetBounds(out var viewMin, out var viewSize, out var contentMin, out var contentSize))
                {
                    return;
                }
                var wantedMin = viewMin - value * (contentSize - viewSize);
                var shift = wantedMin - contentMin;
                if (Mathf.Abs(shift) > 0.001f)
                {
                    var position = content.anchoredPosition;
                    position.y += shift;
                    content.anchoredPosition = position;
                }
            }
        }

        private RectTransform ViewRect => viewport != null ? viewport : transform as RectTransform;

        // The content is taken as a child of the view: its box in the view's space is its rect moved by its
        // anchoredPosition.
        private bool TryGetBounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            viewMin = viewSize = contentMin = contentSize = 0f;
            var view = ViewRect;
            if (content == null || view == null)
            {
                return false;
            }
            viewMin = view.rect.y;
            viewSize = view.rect.height;
            contentMin = content.anchoredPosition.y + content.rect.y;
            contentSize = content.rect.height;
            return true;
        }
    }
}
