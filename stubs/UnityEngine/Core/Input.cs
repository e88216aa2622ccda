// Stand-in for UnityEngine's legacy Input (UnityEngine.InputLegacyModule): only what src/ uses.
// Keys pressed through Engine.PressKey are down during the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static bool anyKeyDown => s_Down.Count > 0;

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);

        internal static void Press(KeyCode key) => s_Queued.Add(key);

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Down.UnionWith(s_Queued);
            s_Queued.Clear();
        }

        internal static void Reset()
        {
            s_Queued.Clear();
            s_Down.Clear();
        }
    }
}
