// Stand-in for Unity Input System's InputDevice (Unity.InputSystem): only what src/ uses.
// Devices are made and connected through the device stand-in (InputSystem.AddDevice / RemoveDevice).
using UnityEngine.InputSystem.Layouts;

namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        internal InputDevice(string displayName, params string[] layouts)
            : base(layouts[0], displayName, layouts)
        {
        }

        public int deviceId { get; internal set; }

        public InputDeviceDescription description { get; internal set; }

        // Order of last use, so "<Gamepad>/..." written by the stand-in goes to the gamepad used last.
        internal long m_LastUsed;

        internal override object ReadValueAsObject() => null;

        // Makes this device the "current" one of its kind (Keyboard.current, Gamepad.current...).
        internal virtual void MakeCurrent()
        {
        }

        // Called when the device is removed: another device of the kind (or null) becomes current.
        internal virtual void OnRemoved()
        {
        }
    }
}
