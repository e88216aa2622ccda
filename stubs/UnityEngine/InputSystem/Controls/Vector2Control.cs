// Stand-in for Unity Input System's Vector2Control (UnityEngine.InputSystem.Controls): only what src/ uses.
// One class serves plain vectors ("Vector2"), sticks ("Stick"), d-pads ("Dpad") and deltas ("Delta");
// sticks, d-pads and deltas also have up/down/left/right children. x, y and the directions are views
// on the vector: pressing "dpad/up" sets y to 1, releasing it sets a positive y back to 0.
using System;

namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control : InputControl<Vector2>
    {
        private Vector2 m_Value;

        internal Vector2Control(string name, string displayName, string layout)
            : base(name, displayName, layout == "Vector2" ? new[] { "Vector2" } : new[] { layout, "Vector2" })
        {
            x = Add(new AxisControl("x", "X") { m_Read = () => m_Value.x, m_Write = v => m_Value.x = v });
            y = Add(new AxisControl("y", "Y") { m_Read = () => m_Value.y, m_Write = v => m_Value.y = v });
            if (layout != "Vector2")
            {
                AddDirection("up", "Up", layout, () => m_Value.y, v => m_Value.y = v, 1f);
                AddDirection("down", "Down", layout, () => m_Value.y, v => m_Value.y = v, -1f);
                AddDirection("left", "Left", layout, () => m_Value.x, v => m_Value.x = v, -1f);
                AddDirection("right", "Right", layout, () => m_Value.x, v => m_Value.x = v, 1f);
            }
        }

        public AxisControl x { get; }

        public AxisControl y { get; }

        public override Vector2 ReadValue() => m_Value;

        internal override void WriteValue(object value)
        {
            if (value is Vector2 v)
            {
                m_Value = v;
            }
            else
            {
                base.WriteValue(value);
            }
        }

        private void AddDirection(string name, string displayName, string layout, Func<float> get, Action<float> set,
            float sign)
        {
            AxisControl c = layout == "Delta" ? new AxisControl(name, displayName) : new ButtonControl(name, displayName);
            c.m_Read = () => Math.Max(0f, get() * sign);
            c.m_Write = v =>
            {
                if (v > 0f)
                {
                    set(v * sign);
                }
                else if (get() * sign > 0f)
                {
                    set(0f);
                }
            };
            Add(c);
        }
    }
}
