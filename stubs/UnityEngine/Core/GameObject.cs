// Stand-in for UnityEngine's GameObject (UnityEngine.CoreModule): only what src/ and the other stand-ins use.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        // The scene this object lives in; null for an asset (prefab) made by Engine.CreateAsset.
        internal SceneData m_Scene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Engine.TargetScene)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, Engine.TargetScene)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            m_Scene = scene;
            m_Transform = new Transform();
            Engine.Attach(this, m_Transform);
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is kept in this stub; Unity accepts only layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here, unlike Unity, where assigning a tag not defined in the
        /// project throws a UnityException.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy => m_Scene != null && m_Scene.isLoaded && !m_Destroyed && ActiveChain();

        public Scene scene => new Scene(m_Scene);

        internal bool IsAsset => m_Scene == null;

        // activeSelf of this object and all its parents (ignores whether it lives in a scene).
        internal bool ActiveChain()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.m_ActiveSelf)
                {
                    return false;
                }
            }
            return true;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            Engine.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        internal Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => ComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => ComponentsInChildren<T>(includeInactive).ToArray();

        public T GetComponentInParent<T>(bool includeInactive = false) => ComponentsInParent<T>(includeInactive).FirstOrDefault();

        // Depth first, this object first; inactive objects (and their children) skipped unless includeInactive.
        private IEnumerable<T> ComponentsInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !ActiveChain())
            {
                yield break;
            }
            foreach (T c in m_Components.OfType<T>())
            {
                yield return c;
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (!includeInactive && !child.gameObject.m_ActiveSelf)
                {
                    continue;
                }
                foreach (T c in child.gameObject.ComponentsInChildren<T>(includeInactive))
                {
                    yield return c;
                }
            }
        }

        private IEnumerable<T> ComponentsInParent<T>(bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.gameObject.ActiveChain())
                {
                    continue;
                }
                foreach (T c in t.gameObject.m_Components.OfType<T>())
                {
                    yield return c;
                }
            }
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            Messages.Send(this, methodName, value, options);

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
                foreach (GameObject root in Engine.LiveGameObjects().Where(g => g.m_Transform.m_Parent == null && g.activeInHierarchy))
                {
                    if (root.name == parts[0])
                    {
                        Transform found = parts.Length == 1 ? root.m_Transform : root.m_Transform.Find(string.Join("/", parts.Skip(1)));
                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                }
                return null;
            }
            return Engine.LiveGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
