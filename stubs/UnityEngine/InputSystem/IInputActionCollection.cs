// Stand-in for Unity Input System's IInputActionCollection and IInputActionCollection2 (Unity.InputSystem):
// the members src/ and a generated input class use (no bindingMask, devices or control schemes).
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        bool Contains(InputAction action);

        void Enable();

        void Disable();
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
        IEnumerable<InputBinding> bindings { get; }

        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
    }
}
