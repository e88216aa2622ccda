// Stand-in for UnityEngine.UI's HorizontalOrVerticalLayoutGroup (UnityEngine.UI): only what src/ uses.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public bool childControlWidth { get; set; } = true;
    }
}
