// Stand-in for UnityEngine.SceneManagement's Scene and LoadSceneMode (UnityEngine.CoreModule): only what src/ uses.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name => m_Data?.name;

        public int buildIndex => m_Data?.buildIndex ?? -1;

        public bool isLoaded => m_Data != null && m_Data.isLoaded;

        // The live root objects of the scene, in creation order.
        public GameObject[] GetRootGameObjects()
        {
            SceneData data = m_Data;
            // A default Scene gives an empty array, and an unloaded scene still gives whatever
            // objects point at it. Unity throws an ArgumentException for an invalid or unloaded
            // scene.
            return Engine.LiveGameObjects().Where(g => data != null && g.m_Scene == data && g.m_Transform.m_Parent == null).ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Data == rhs.m_Data;

        public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Data != rhs.m_Data;

        public bool Equals(Scene other) => m_Data == other.m_Data;

        public override bool Equals(object other) => other is Scene s && Equals(s);

        public override int GetHashCode() => m_Data?.GetHashCode() ?? 0;

        public override string ToString() => name;
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    // What a Scene value points to (one per loaded scene).
    internal sealed class SceneData
    {
        internal readonly string name;
        internal readonly int buildIndex;
        internal bool isLoaded;

        internal SceneData(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }
    }
}
