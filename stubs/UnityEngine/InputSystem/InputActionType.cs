// Stand-in for Unity Input System's InputActionType (Unity.InputSystem): only what src/ uses.
namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }
}
