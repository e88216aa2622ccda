// Stand-in for UnityEngine.UI's Graphic (UnityEngine.UI): only what src/ uses.
namespace UnityEngine.UI
{
    // Nothing is drawn; a graphic keeps its colour.
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }
}
