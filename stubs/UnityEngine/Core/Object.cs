// Stand-in for UnityEngine's Object (UnityEngine.CoreModule): only what src/ uses.
// Unity's null rules: a destroyed object compares equal to null and converts to false.
using System;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;

        private string m_Name;
        internal bool m_Destroyed;
        internal bool m_DestroyPending;
        private readonly int m_InstanceId;

        public Object()
        {
            m_InstanceId = Interlocked.Increment(ref s_NextId);
            Engine.Register(this);
        }

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value;
        }

        public HideFlags hideFlags { get; set; }

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        public static implicit operator bool(Object exists) => IsAlive(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = IsAlive(x);
            bool yAlive = IsAlive(y);
            // Two different destroyed objects compare equal here, because both fail IsAlive. Unity
            // compares instance IDs when neither reference is null, so it finds them unequal.
            if (!xAlive || !yAlive)
            {
                return xAlive == yAlive;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && !IsAlive(this);
        }

        public override int GetHashCode() => m_InstanceId;

        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Cloner.Instantiate(original, parent, false, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Instantiate(original, null, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Instantiate(original, parent, true, position, rotation);

        // Destroyed at the end of the frame (or after t seconds of scaled time).
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target) => SceneManagement.SceneManager.DontDestroyOnLoad(target);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindLive(typeof(T), false).Cast<T>().ToArray();
    }
}
