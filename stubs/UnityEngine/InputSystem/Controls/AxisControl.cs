// Stand-in for Unity Input System's AxisControl (UnityEngine.InputSystem.Controls): only what src/ uses.
using System;

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        private float m_Value;
        // Set for controls that are a view on their parent's value (stick up/down, x/y, any key).
        internal Func<float> m_Read;
        internal Action<float> m_Write;

        internal AxisControl(string name, string displayName, params string[] layouts)
            : base(name, displayName, layouts.Length == 0 ? new[] { "Axis" } : layouts)
        {
        }

        public override float ReadValue() => m_Read != null ? m_Read() : m_Value;

        internal override void WriteValue(object value)
        {
            if (!(value is float f) || (m_Read != null && m_Write == null))
            {
                base.WriteValue(value);
                return;
            }
            if (m_Write != null)
            {
                m_Write(f);
            }
            else
            {
                m_Value = f;
            }
        }
    }
}
