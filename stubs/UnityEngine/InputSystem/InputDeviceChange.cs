// Stand-in for Unity Input System's InputDeviceChange (Unity.InputSystem): only what src/ uses.
namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added,
        Removed,
        Disconnected
    }
}
