// Stand-in for Unity Input System's InputActionReference (Unity.InputSystem): only what src/ uses.
namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.action = action;
            reference.name = action?.ToString() ?? "";
            return reference;
        }
    }
}
