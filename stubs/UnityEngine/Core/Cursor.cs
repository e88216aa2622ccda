// Stand-in for UnityEngine's Cursor and CursorLockMode (UnityEngine.CoreModule): only what src/ uses.
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1
    }
}
