// Stand-in for UnityEngine's RenderMode (UnityEngine.UIModule): only what src/ uses.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1
    }
}
