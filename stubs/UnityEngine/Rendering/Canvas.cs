// Stand-in for UnityEngine's Canvas (UnityEngine.UIModule): only what src/ uses.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;

        public Camera worldCamera { get; set; }

        // The canvas is shown on the one screen, so this is the screen's size.
        public Vector2 renderingDisplaySize => new Vector2(Screen.width, Screen.height);
    }
}
