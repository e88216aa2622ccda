// Stand-in for Unity Input System's ButtonControl (UnityEngine.InputSystem.Controls): only what src/ uses.
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : AxisControl
    {
        internal const float PressPoint = 0.5f;

        internal ButtonControl(string name, string displayName, params string[] layouts)
            : base(name, displayName, layouts.Length == 0 ? new[] { "Button", "Axis" } : layouts)
        {
        }

        public bool isPressed => ReadValue() >= PressPoint;
    }
}
