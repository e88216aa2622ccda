// Stand-in for UnityEngine.UI's Selectable (UnityEngine.UI): only what src/ uses.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        // There is no EventSystem in the stand-in, so selecting changes nothing.
        public virtual void Select()
        {
        }
    }
}
