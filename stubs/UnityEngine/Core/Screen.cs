// Stand-in for UnityEngine's Screen, Resolution and FullScreenMode (UnityEngine.CoreModule): only what src/ uses.
// A fixed list of resolutions; SetResolution changes the current one. Like the player, it keeps the window size and
// mode in PlayerPrefs ("Screenmanager Resolution Width/Height", "Screenmanager Fullscreen mode" = the FullScreenMode
// value), writes them again on quit, and starts with them after a restart.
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

        private const string WidthKey = "Screenmanager Resolution Width";
        private const string HeightKey = "Screenmanager Resolution Height";
        private const string ModeKey = "Screenmanager Fullscreen mode";

        private static Resolution s_Current = new Resolution(1920, 1080);

        private static bool s_Restored;

        public static int width => Current.width;

        public static int height => Current.height;

        public static Resolution[] resolutions => (Resolution[])s_Resolutions.Clone();

        public static Resolution currentResolution => Current;

        private static FullScreenMode s_Mode = FullScreenMode.FullScreenWindow;

        public static bool fullScreen
        {
            get
            {
                Restore();
                return s_Mode != FullScreenMode.Windowed;
            }
            set
            {
                Restore();
                s_Mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
                Store();
            }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Restore();
            s_Current = new Resolution(width, height);
            s_Mode = fullscreenMode;
            Store();
        }

        public static void SetResolution(int width, int height, bool fullscreen) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

        internal static void ResetState()
        {
            s_Current = new Resolution(1920, 1080);
            s_Mode = FullScreenMode.FullScreenWindow;
            s_Restored = false;
        }

        private static Resolution Current
        {
            get
            {
                Restore();
                return s_Current;
            }
        }

        // On first use after a start: the size and mode kept by the last run, if any.
        private static void Restore()
        {
            if (s_Restored)
            {
                return;
            }
            s_Restored = true;
            if (PlayerPrefs.HasKey(WidthKey) && PlayerPrefs.HasKey(HeightKey))
            {
                s_Current = new Resolution(PlayerPrefs.GetInt(WidthKey), PlayerPrefs.GetInt(HeightKey));
            }
            if (PlayerPrefs.HasKey(ModeKey))
            {
                s_Mode = PlayerPrefs.GetInt(ModeKey) == (int)FullScreenMode.Windowed
                    ? FullScreenMode.Windowed
                    : FullScreenMode.FullScreenWindow;
            }
        }

        // Application.Quit writes the state again, as the player does, over what the game may have put in its keys.
        internal static void Store()
        {
            Restore();
            PlayerPrefs.SetInt(WidthKey, s_Current.width);
            PlayerPrefs.SetInt(HeightKey, s_Current.height);
            PlayerPrefs.SetInt(ModeKey, (int)s_Mode);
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
