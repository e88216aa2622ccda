// Stand-in for UnityEngine's Application (UnityEngine.CoreModule): only what src/ uses.
// persistentDataPath is set by the host (Engine.PersistentDataPath); Quit() raises quitting and sets Engine.QuitRequested,
// then, as the player does on shutdown, writes the screen state and PlayerPrefs to disk.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static string s_PersistentDataPath;

        public static event Action quitting;

        // The folder exists once asked for, as in Unity.
        public static string persistentDataPath
        {
            get
            {
                s_PersistentDataPath ??= Path.GetFullPath("userdata");
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
        }

        public static bool isPlaying => true;

        public static bool isEditor => false;

        public static int targetFrameRate { get; set; } = -1;

        public static string productName => "Game";

        public static string companyName => "Company";

        public static void Quit()
        {
            if (Engine.QuitRequested)
            {
                return;
            }
            Engine.QuitRequested = true;
            foreach (Object o in Engine.FindLive(typeof(Component), false))
            {
                Messages.Call(o, "OnApplicationQuit");
            }
            try
            {
                quitting?.Invoke();
            }
            catch (Exception e)
            {
                Engine.ReportException(e, null);
            }
            Screen.Store();
            PlayerPrefs.Save();
        }

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        internal static void ResetState()
        {
            quitting = null;
            targetFrameRate = -1;
        }
    }
}
