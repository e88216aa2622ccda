// Stand-in for UnityEngine's Screen, Resolution and FullScreenMode (UnityEngine.CoreModule): only what src/ uses.
// A fixed list of resolutions; SetResolution changes the current one.
namespace UnityEngine
{
    public static class Screen
    {
        private static readonly Resolution[] s_Resolutions =
        {
            new Resolution(1280, 720),
            new Resolution(1366, 768),
            new Resolution(1600, 900),
            new Resolution(1920, 1080),
            new Resolution(2560, 1440),
            new Resolution(3840, 2160)
        };

        private static Resolution s_Current = new Resolution(1920, 1080);

        public static int width => s_Current.width;

        public static int height => s_Current.height;

        public static Resolution[] resolutions => (Resolution[])s_Resolutions.Clone();

        public static Resolution currentResolution => s_Current;

        private static FullScreenMode s_Mode = FullScreenMode.FullScreenWindow;

        public static bool fullScreen
        {
            get => s_Mode != FullScreenMode.Windowed;
            set => s_Mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            s_Current = new Resolution(width, height);
            s_Mode = fullscreenMode;
        }

        public static void SetResolution(int width, int height, bool fullscreen) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

        internal static void ResetState()
        {
            s_Current = new Resolution(1920, 1080);
            s_Mode = FullScreenMode.FullScreenWindow;
        }
    }

    public struct Resolution
    {
        internal Resolution(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; set; }

        public int height { get; set; }

    }

    public enum FullScreenMode
    {
        FullScreenWindow = 1,
        Windowed = 3
    }
}
