// Stand-in for Unity Input System's MouseButton (UnityEngine.InputSystem.LowLevel): only what src/ uses.
namespace UnityEngine.InputSystem.LowLevel
{
    public enum MouseButton
    {
        Left,
        Right,
        Middle,
        Forward,
        Back
    }
}
