// Stand-in for Unity Input System's Keyboard (Unity.InputSystem): the keyboard of the device stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Keyboard display names here are built from the Key name, while Unity asks the platform for
    /// the names in the current keyboard layout.
    /// </summary>
    public class Keyboard : InputDevice
    {
        private static Keyboard s_Current;
        private readonly Dictionary<Key, KeyControl> m_Keys = new Dictionary<Key, KeyControl>();

        public Keyboard()
            : base("Keyboard", "Keyboard")
        {
            // Synthetic: pressed while any key is pressed; it cannot be pressed itself.
            anyKey = Add(new ButtonControl("anyKey", "Any Key")
            {
                m_Read = () => m_Keys.Values.Any(k => k.isPressed) ? 1f : 0f
            });
            foreach (Key key in Enum.GetValues<Key>())
            {
                if (key != Key.None)
                {
                    m_Keys[key] = Add(new KeyControl(key, ControlName(key), DisplayName(key)));
                }
            }
        }

        public static Keyboard current
        {
            get
            {
                InputSystem.EnsureInitialized();
                return s_Current;
            }
        }

        public ButtonControl anyKey { get; }

        public KeyControl escapeKey => m_Keys[Key.Escape];

        public KeyControl this[Key key] => m_Keys[key];

        internal override void MakeCurrent() => s_Current = this;

        /// <summary>
        /// Here a removed current keyboard hands current to the most recently used keyboard still
        /// connected; Unity sets current to null instead.
        /// </summary>
        internal override void OnRemoved()
        {
            if (s_Current == this)
            {
                s_Current = InputSystem.LastUsed<Keyboard>();
            }
        }

        private static string ControlName(Key key)
        {
            string s = key.ToString();
            if (s.StartsWith("Digit"))
            {
                return s.Substring(5);
            }
            if (s.StartsWith("OEM"))
            {
                return s.ToLowerInvariant();
            }
            return char.ToLowerInvariant(s[0]) + s.Substring(1);
        }

        // "LeftArrow" -> "Left Arrow", "W" -> "W", "Digit1" -> "1".
        private static string DisplayName(Key key)
        {
            string s = key.ToString();
            if (s.StartsWith("Digit") || s.StartsWith("OEM"))
            {
                return s.StartsWith("Digit") ? s.Substring(5) : s;
            }
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (i > 0 && char.IsUpper(s[i]))
                {
                    sb.Append(' ');
                }
                sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}
