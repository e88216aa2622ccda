// Stand-in for UnityEngine's ScriptableObject (UnityEngine.CoreModule): only what src/ uses.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        // Like Unity: Awake and OnEnable run when the instance is made.
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = CreateForLoad(type);
            Loaded(so);
            return so;
        }

        // For a loader (the Odin stand-in): make the instance, fill its fields, then call Loaded, so that
        // Awake/OnEnable see the loaded values as they do in Unity.
        internal static ScriptableObject CreateForLoad(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }

        internal static void Loaded(ScriptableObject so)
        {
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
        }
    }
}
