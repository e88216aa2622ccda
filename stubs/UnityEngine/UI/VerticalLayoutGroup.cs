// Stand-in for UnityEngine.UI's VerticalLayoutGroup (UnityEngine.UI): only what src/ uses.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
