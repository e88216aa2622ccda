// Stand-in for Unity Input System's InputControl and InputControl<TValue> (Unity.InputSystem): only what src/ uses.
// A control keeps its value in memory; the device stand-in (InputSystem.Press/Release/SetValue) writes it.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        private readonly List<InputControl> m_Children = new List<InputControl>();
        // Own layout first, then the layouts it is based on ("Key", "Button", "Axis").
        private readonly string[] m_Layouts;

        internal InputControl(string name, string displayName, params string[] layouts)
        {
            this.name = name;
            this.displayName = displayName;
            m_Layouts = layouts;
        }

        public string name { get; internal set; }

        public string displayName { get; internal set; }

        public string layout => m_Layouts[0];

        public InputControl parent { get; private set; }

        public InputDevice device => this as InputDevice ?? parent?.device;

        // Absolute path, e.g. "/Keyboard/w" or "/Gamepad/leftStick/up".
        public string path => parent == null ? "/" + name : parent.path + "/" + name;

        public override string ToString() => $"{layout}:{path}";

        internal IReadOnlyList<InputControl> children => m_Children;

        // Path below the device, e.g. "leftStick/up".
        internal string relativePath => parent == null ? "" : parent is InputDevice ? name : parent.relativePath + "/" + name;

        internal string fullDisplayName =>
            parent == null || parent is InputDevice ? displayName : parent.fullDisplayName + " " + displayName;

        internal T Add<T>(T child) where T : InputControl
        {
            child.parent = this;
            m_Children.Add(child);
            return child;
        }

        internal bool IsBasedOn(string layoutName) =>
            Array.Exists(m_Layouts, l => string.Equals(l, layoutName, StringComparison.OrdinalIgnoreCase));

        internal bool IsSelfOrAncestorOf(InputControl other)
        {
            for (InputControl c = other; c != null; c = c.parent)
            {
                if (c == this)
                {
                    return true;
                }
            }
            return false;
        }

        // relative path like "leftStick/up", names compared ignoring case.
        internal InputControl FindChild(string relative)
        {
            InputControl current = this;
            foreach (string part in relative.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                current = current.m_Children.Find(c => string.Equals(c.name, part, StringComparison.OrdinalIgnoreCase));
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        // float for axes and buttons, Vector2 for vector controls, null for a device.
        internal abstract object ReadValueAsObject();

        internal static float Magnitude(object value) => value switch
        {
            float f => Math.Abs(f),
            Vector2 v => v.magnitude,
            _ => 0f
        };

        internal virtual void WriteValue(object value) =>
            throw new ArgumentException($"Control '{path}' ({layout}) cannot take a value of type {value?.GetType().Name}.");
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        internal InputControl(string name, string displayName, params string[] layouts)
            : base(name, displayName, layouts)
        {
        }

        public abstract TValue ReadValue();

        internal override object ReadValueAsObject() => ReadValue();
    }
}
