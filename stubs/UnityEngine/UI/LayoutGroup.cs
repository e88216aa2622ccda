// Stand-in for UnityEngine.UI's LayoutGroup (UnityEngine.UI): only what src/ uses.
namespace UnityEngine.UI
{
    // Nothing is laid out in the stand-in: the layout passes do nothing.
    public abstract class LayoutGroup : MonoBehaviour
    {
        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual void SetLayoutHorizontal()
        {
        }

        public virtual void SetLayoutVertical()
        {
        }
    }
}
