// Stand-in for Unity Input System's Mouse (Unity.InputSystem): the mouse of the device stand-in.
// Its layout is based on "Pointer", so "<Pointer>/position" paths find the mouse position too.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Mouse : InputDevice
    {
        private static Mouse s_Current;

        public Mouse()
            : base("Mouse", "Mouse", "Pointer")
        {
            position = Add(new Vector2Control("position", "Position", "Vector2"));
            delta = Add(new Vector2Control("delta", "Delta", "Delta"));
            scroll = Add(new Vector2Control("scroll", "Scroll", "Delta"));
            leftButton = Add(new ButtonControl("leftButton", "Left Button"));
            rightButton = Add(new ButtonControl("rightButton", "Right Button"));
            Add(new ButtonControl("middleButton", "Middle Button"));
            Add(new ButtonControl("forwardButton", "Forward"));
            Add(new ButtonControl("backButton", "Back"));
        }

        public static Mouse current
        {
            get
            {
                InputSystem.EnsureInitialized();
                return s_Current;
            }
        }

        public Vector2Control position { get; }

        public Vector2Control delta { get; }

        public Vector2Control scroll { get; }

        public ButtonControl leftButton { get; }

        public ButtonControl rightButton { get; }

        internal override void MakeCurrent() => s_Current = this;

        /// <summary>
        /// Here a removed current mouse hands current to the most recently used mouse still
        /// connected; Unity sets current to null instead.
        /// </summary>
        internal override void OnRemoved()
        {
            if (s_Current == this)
            {
                s_Current = InputSystem.LastUsed<Mouse>();
            }
        }
    }
}
