// Stand-in for Unity Input System's Gamepad (Unity.InputSystem): a gamepad of the device stand-in.
// None is connected at start; InputSystem.AddDevice<Gamepad>("Xbox Controller") plugs one in.
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class Gamepad : InputDevice
    {
        private static Gamepad s_Current;

        public Gamepad()
            : base("Gamepad", "Gamepad")
        {
            buttonSouth = Add(new ButtonControl("buttonSouth", "Button South"));
            buttonEast = Add(new ButtonControl("buttonEast", "Button East"));
            Add(new ButtonControl("buttonWest", "Button West"));
            Add(new ButtonControl("buttonNorth", "Button North"));
            Add(new ButtonControl("leftShoulder", "Left Shoulder"));
            Add(new ButtonControl("rightShoulder", "Right Shoulder"));
            Add(new ButtonControl("leftTrigger", "Left Trigger"));
            Add(new ButtonControl("rightTrigger", "Right Trigger"));
            startButton = Add(new ButtonControl("start", "Start"));
            Add(new ButtonControl("select", "Select"));
            Add(new ButtonControl("leftStickPress", "Left Stick Press"));
            Add(new ButtonControl("rightStickPress", "Right Stick Press"));
            leftStick = Add(new Vector2Control("leftStick", "Left Stick", "Stick"));
            rightStick = Add(new Vector2Control("rightStick", "Right Stick", "Stick"));
            dpad = Add(new Vector2Control("dpad", "D-Pad", "Dpad"));
        }

        public static Gamepad current
        {
            get
            {
                InputSystem.EnsureInitialized();
                return s_Current;
            }
        }

        public static ReadOnlyArray<Gamepad> all => new ReadOnlyArray<Gamepad>(InputSystem.devices.OfType<Gamepad>().ToArray());

        public Vector2Control leftStick { get; }

        public Vector2Control rightStick { get; }

        public Vector2Control dpad { get; }

        public ButtonControl buttonSouth { get; }

        public ButtonControl buttonEast { get; }

        public ButtonControl startButton { get; }

        internal override void MakeCurrent() => s_Current = this;

        internal override void OnRemoved()
        {
            if (s_Current == this)
            {
                // When the current gamepad is removed, the stub passes current on to the gamepad
                // InputSystem.LastUsed returns, whereas Unity's Gamepad.OnRemoved sets current to
                // null.
                s_Current = InputSystem.LastUsed<Gamepad>();
            }
        }
    }
}
