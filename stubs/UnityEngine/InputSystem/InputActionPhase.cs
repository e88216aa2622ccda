// Stand-in for Unity Input System's InputActionPhase (Unity.InputSystem): only what src/ uses.
namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }
}
