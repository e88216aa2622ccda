// Stand-in for UnityEngine.UI's LayoutRebuilder (UnityEngine.UI): only what src/ uses.
namespace UnityEngine.UI
{
    // Nothing is laid out in the stand-in, so a rebuild does nothing.
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}
