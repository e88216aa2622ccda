// Stand-in for Unity Input System's KeyControl (UnityEngine.InputSystem.Controls): only what src/ uses.
namespace UnityEngine.InputSystem.Controls
{
    public class KeyControl : ButtonControl
    {
        internal KeyControl(Key key, string name, string displayName)
            : base(name, displayName, "Key", "Button", "Axis")
        {
            keyCode = key;
        }

        public Key keyCode { get; }
    }
}
