// Stand-in for UnityEngine's Resources (UnityEngine.CoreModule): only what src/ uses.
// Load answers with what the host registered through Engine.AddResource, else with a live object of the type
// that lives in no scene (an asset) named like the last part of the path, else null.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (s_Registered.TryGetValue(path, out Object registered) && registered is T found && found)
            {
                return found;
            }
            string name = path.Substring(path.LastIndexOf('/') + 1);
            return Engine.OfType<T>(typeof(T)).FirstOrDefault(o => o.name == name && IsAsset(o));
        }

        // Every live object of the type, assets and inactive objects included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.OfType<T>(typeof(T)).ToArray();

        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Done();

        private static bool IsAsset(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.m_GameObject;
            return go == null ? !(o is Component) : go.IsAsset;
        }
    }
}
