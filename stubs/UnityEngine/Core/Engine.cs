// Part of the UnityEngine stand-in (no Unity counterpart): the public face of the engine for the host and tests.
// Engine.Step() runs one frame: time advances, due fixed steps run (FixedUpdate, Physics2D.Simulate,
// WaitForFixedUpdate coroutines), Start for new behaviours, Update, Invoke timers, coroutines, delayed Destroy,
// async continuations (the SynchronizationContext pump), LateUpdate, WaitForEndOfFrame coroutines, then the
// end-of-frame destruction. Scene loads requested during a frame happen at the start of the next one.
// It also keeps the registry of live objects and the component lifecycle (Awake, OnEnable, OnDisable, OnDestroy).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly object s_Lock = new object();
        private static readonly List<Object> s_Objects = new List<Object>();
        private static readonly List<Component> s_Components = new List<Component>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<(Object obj, float at)> s_DelayedDestroy = new List<(Object, float)>();
        private static readonly List<(MonoBehaviour target, string method, float at)> s_Invokes =
            new List<(MonoBehaviour, string, float)>();
        private static readonly List<Component> s_Deferred = new List<Component>();
        private static readonly HashSet<Component> s_DeferredSet = new HashSet<Component>(ReferenceEqualityComparer.Instance);
        private static readonly ConcurrentDictionary<Type, int> s_ExecutionOrder = new ConcurrentDictionary<Type, int>();
        private static bool s_NeedsCompaction;
        private static int s_Version;
        private static readonly Dictionary<Type, (int version, Object[] items)> s_ByType = new Dictionary<Type, (int, Object[])>();
        private static int s_DeferDepth;
        private static MainThreadContext s_Context = new MainThreadContext();

        static Engine()
        {
            InstallContext();
        }

        // Exceptions thrown by messages, coroutines and async continuations (each is also logged).
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        // Unscaled length of one frame.
        public static float FrameDeltaTime { get; set; } = 1f / 60f;

        // Set by the host before boot; Application.persistentDataPath returns it.
        public static string PersistentDataPath
        {
            get => Application.s_PersistentDataPath;
            set => Application.s_PersistentDataPath = value;
        }

        // Set by Application.Quit().
        public static bool QuitRequested { get; internal set; }

        // Scene that receives new GameObjects: the scene being built, else the active scene.
        internal static SceneData TargetScene => SceneManager.s_Building ?? SceneManager.s_Active;

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            InstallContext();
            Time.BeginFrame(FrameDeltaTime);
            Input.BeginFrame();
            SceneManager.ProcessPending();
            StartPass();
            while (Time.s_TimeScale > 0f && Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + 1e-5f)
            {
                Time.s_FixedTime += Time.s_FixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    UpdatePass("FixedUpdate");
                    Physics2D.Simulate(Time.s_FixedDeltaTime);
                    Coroutines.Resume(Coroutines.Phase.Fixed);
                }
                catch (Exception e)
                {
                    ReportException(e, null);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }
            StartPass();
            UpdatePass("Update");
            RunInvokes();
            Coroutines.Resume(Coroutines.Phase.Update);
            RunDelayedDestroys();
            s_Context.Pump();
            UpdatePass("LateUpdate");
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            ProcessDestroyQueue();
        }

        // Destroys every object and resets time, scenes, PlayerPrefs cache, input, physics, so a test can boot again.
        public static void Reset()
        {
            InstallContext();
            s_Deferred.Clear();
            s_DeferredSet.Clear();
            s_DeferDepth = 0;
            Coroutines.Clear();
            s_Invokes.Clear();
            s_DelayedDestroy.Clear();
            s_DestroyQueue.Clear();
            foreach (GameObject go in LiveGameObjects().Where(g => g.m_Transform.m_Parent == null).ToArray())
            {
                DestroyNow(go);
            }
            lock (s_Lock)
            {
                foreach (Object o in s_Objects)
                {
                    o.m_Destroyed = true;
                }
                s_Objects.Clear();
                s_Components.Clear();
                s_ByType.Clear();
            }
            s_Context = new MainThreadContext();
            InstallContext();
            Exceptions.Clear();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Forget();
            Resources.s_Registered.Clear();
            Application.ResetState();
            Screen.ResetState();
            SceneManager.ResetState();
            InputSystem.InputSystem.ResetState();
            Physics2D.Reset();
        }

        // A GameObject that lives in no scene (a prefab asset): its components get no lifecycle calls.
        // With a parent (another asset's transform) it is made as that asset's child, at local zero.
        public static GameObject CreateAsset(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name, (SceneData)null);
            if (parent != null)
            {
                go.m_Transform.SetParent(parent, false);
            }
            return go;
        }

        // Makes Resources.Load(path) answer with the asset.
        public static void AddResource(string path, Object asset) => Resources.s_Registered[path] = asset;

        // The key goes down in the next frame: Input.GetKeyDown and Input.anyKeyDown answer true during it.
        public static void PressKey(KeyCode key) => Input.Press(key);

        internal static void InstallContext()
        {
            if (SynchronizationContext.Current != s_Context)
            {
                SynchronizationContext.SetSynchronizationContext(s_Context);
            }
            s_Context.MainThreadId = Environment.CurrentManagedThreadId;
        }

        internal static void ReportException(Exception e, Object context)
        {
            lock (Exceptions)
            {
                Exceptions.Add(e);
            }
            Debug.LogException(e, context);
        }

        // ---- registry ----

        internal static void Register(Object o)
        {
            lock (s_Lock)
            {
                s_Objects.Add(o);
                s_Version++;
            }
        }

        // The lists drop destroyed objects at the end of the frame (Compact).
        private static void Unregister(Object o)
        {
            o.m_Destroyed = true;
            s_NeedsCompaction = true;
        }

        private static void Compact()
        {
            if (!s_NeedsCompaction)
            {
                return;
            }
            lock (s_Lock)
            {
                s_Objects.RemoveAll(o => o.m_Destroyed);
                s_Components.RemoveAll(c => c.m_Destroyed);
                s_ByType.Clear();
            }
            s_NeedsCompaction = false;
        }

        // Live objects of a type (assets and inactive ones included), in creation order. The answer per type is
        // kept until an object is created, so repeated queries (physics) stay cheap.
        internal static IEnumerable<T> OfType<T>(Type type) where T : Object
        {
            Object[] items;
            lock (s_Lock)
            {
                if (!s_ByType.TryGetValue(type, out var entry) || entry.version != s_Version)
                {
                    entry = (s_Version, s_Objects.Where(o => !o.m_Destroyed && type.IsInstanceOfType(o)).ToArray());
                    s_ByType[type] = entry;
                }
                items = entry.items;
            }
            return items.Where(Object.IsAlive).Cast<T>();
        }

        internal static IEnumerable<GameObject> LiveGameObjects() => OfType<GameObject>(typeof(GameObject));

        // Live objects of a type: components and GameObjects only in loaded scenes and active unless includeInactive;
        // other objects (ScriptableObjects...) always.
        internal static IEnumerable<Object> FindLive(Type type, bool includeInactive) =>
            OfType<Object>(type).Where(o => Visible(o, includeInactive));

        private static bool Visible(Object o, bool includeInactive)
        {
            GameObject go = o as GameObject ?? (o as Component)?.m_GameObject;
            if (go == null)
            {
                return !(o is Component);
            }
            return go.m_Scene != null && (includeInactive || go.activeInHierarchy);
        }

        // ---- components and lifecycle ----

        // s_Components holds the components the frame loop visits (all but transforms).
        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (!(c is Transform))
            {
                lock (s_Lock)
                {
                    s_Components.Add(c);
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("AddComponent needs a concrete Component type, got " + type);
            }
            if (type == typeof(Transform))
            {
                return go.m_Transform;
            }
            if (typeof(RectTransform).IsAssignableFrom(type) && !(go.m_Transform is RectTransform))
            {
                return ReplaceTransform(go, type);
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogError($"Can't add component '{type.Name}' to {go.name} because it already has one.");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in req.m_Types)
                {
                    if (needed != null && !needed.IsAbstract && go.GetComponent(needed) == null)
                    {
                        AddComponent(go, needed);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            RefreshComponent(c);
            return c;
        }

        private static Component ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.m_Transform;
            Transform rt = (Transform)Activator.CreateInstance(type, true);
            rt.CopyLocal(old);
            rt.m_GameObject = go;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            Unregister(old);
            return rt;
        }

        /// <summary>
        /// Only the [DefaultExecutionOrder] attribute sets the order here, and types without it get
        /// 0; Unity also applies the script execution order set in the project settings, which this
        /// stub does not read.
        /// </summary>
        internal static int ExecutionOrder(Type type) =>
            s_ExecutionOrder.GetOrAdd(type, t => t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0);

        // Brings one component's Awake / OnEnable / OnDisable state in line with its object's active state.
        internal static void RefreshComponent(Component c)
        {
            GameObject go = c.m_GameObject;
            if (go == null || c.m_Destroyed)
            {
                return;
            }
            bool shouldEnable = !(c is Behaviour b) || b.m_Enabled;
            if (go.activeInHierarchy)
            {
                if (s_DeferDepth > 0 && (!c.m_Awoken || shouldEnable && !c.m_EnabledState))
                {
                    if (s_DeferredSet.Add(c))
                    {
                        s_Deferred.Add(c);
                    }
                    return;
                }
                if (!c.m_Awoken)
                {
                    c.m_Awoken = true;
                    Messages.Call(c, "Awake");
                    if (!Object.IsAlive(c) || !go.activeInHierarchy)
                    {
                        return;
                    }
                    shouldEnable = !(c is Behaviour b2) || b2.m_Enabled;
                }
                if (shouldEnable && !c.m_EnabledState)
                {
                    c.m_EnabledState = true;
                    Messages.Call(c, "OnEnable");
                }
                else if (!shouldEnable && c.m_EnabledState)
                {
                    c.m_EnabledState = false;
                    Messages.Call(c, "OnDisable");
                }
            }
            else if (c.m_EnabledState)
            {
                c.m_EnabledState = false;
                Messages.Call(c, "OnDisable");
            }
        }

        // After SetActive or a parent change: every component below gets its state refreshed, parents first.
        internal static void RefreshHierarchy(GameObject go)
        {
            foreach (GameObject g in Subtree(go).ToArray())
            {
                if (!g.activeInHierarchy)
                {
                    foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>())
                    {
                        Coroutines.StopAll(mb);
                    }
                }
                foreach (Component c in g.m_Components.ToArray())
                {
                    RefreshComponent(c);
                }
            }
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                foreach (GameObject g in Subtree(child.gameObject))
                {
                    yield return g;
                }
            }
        }

        internal static void OnParentChanged(Transform t)
        {
            if (t.m_Parent != null && t.m_Parent.gameObject.m_Scene != t.gameObject.m_Scene)
            {
                SetScene(t.gameObject, t.m_Parent.gameObject.m_Scene);
            }
            RefreshHierarchy(t.gameObject);
        }

        internal static void SetScene(GameObject go, SceneData scene)
        {
            foreach (GameObject g in Subtree(go))
            {
                g.m_Scene = scene;
            }
        }

        // While deferred (a scene builder runs, an Instantiate copies), Awake/OnEnable wait; EndDefer runs them,
        // ordered by [DefaultExecutionOrder] when sortByOrder.
        internal static void BeginDefer() => s_DeferDepth++;

        internal static void EndDefer(bool sortByOrder)
        {
            if (--s_DeferDepth > 0)
            {
                return;
            }
            while (s_Deferred.Count > 0)
            {
                List<Component> batch = s_Deferred.ToList();
                s_Deferred.Clear();
                s_DeferredSet.Clear();
                if (sortByOrder)
                {
                    batch = batch.OrderBy(c => ExecutionOrder(c.GetType())).ToList();
                }
                foreach (Component c in batch)
                {
                    RefreshComponent(c);
                }
            }
        }

        // ---- frame passes ----

        // Enabled components on active objects that pass `filter`, in [DefaultExecutionOrder] order.
        private static List<Component> Runnable(Func<Component, bool> filter)
        {
            Component[] all;
            lock (s_Lock)
            {
                all = s_Components.ToArray();
            }
            return all.Where(c => filter(c) && StillRunnable(c)).OrderBy(c => ExecutionOrder(c.GetType())).ToList();
        }

        private static bool StillRunnable(Component c) =>
            c.m_EnabledState && Object.IsAlive(c) && c.m_GameObject.activeInHierarchy;

        private static void StartPass()
        {
            foreach (Component c in Runnable(c => !c.m_Started))
            {
                if (!c.m_Started && StillRunnable(c))
                {
                    c.m_Started = true;
                    Messages.Call(c, "Start");
                }
            }
        }

        private static void UpdatePass(string message)
        {
            foreach (Component c in Runnable(c => c.m_Started && Messages.Has(c, message)))
            {
                if (StillRunnable(c))
                {
                    Messages.Call(c, message);
                }
            }
        }

        // ---- Invoke ----

        internal static void Invoke(MonoBehaviour target, string method, float time) =>
            s_Invokes.Add((target, method, Time.time + time));

        private static void RunInvokes()
        {
            foreach (var entry in s_Invokes.Where(i => Time.time >= i.at).ToArray())
            {
                s_Invokes.Remove(entry);
                if (Object.IsAlive(entry.target))
                {
                    Messages.InvokeByName(entry.target, entry.method);
                }
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float t)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            if (t > 0f)
            {
                s_DelayedDestroy.Add((obj, Time.time + t));
                return;
            }
            if (!obj.m_DestroyPending)
            {
                obj.m_DestroyPending = true;
                s_DestroyQueue.Add(obj);
            }
        }

        private static void RunDelayedDestroys()
        {
            foreach (var entry in s_DelayedDestroy.Where(d => Time.time >= d.at).ToArray())
            {
                s_DelayedDestroy.Remove(entry);
                Destroy(entry.obj, 0f);
            }
        }

        private static void ProcessDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
            Compact();
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead: " + t.name);
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    if (obj is ScriptableObject)
                    {
                        Messages.Call(obj, "OnDisable");
                        Messages.Call(obj, "OnDestroy");
                    }
                    Unregister(obj);
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            GameObject[] all = Subtree(go).ToArray();
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        Coroutines.StopAll(mb);
                    }
                    if (c.m_EnabledState)
                    {
                        c.m_EnabledState = false;
                        Messages.Call(c, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Awoken && !c.m_Destroyed)
                    {
                        Messages.Call(c, "OnDestroy");
                    }
                }
            }
            go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components)
                {
                    Unregister(c);
                }
                Unregister(g);
            }
            s_Invokes.RemoveAll(i => !Object.IsAlive(i.target));
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
            }
            if (c.m_EnabledState)
            {
                c.m_EnabledState = false;
                Messages.Call(c, "OnDisable");
            }
            if (c.m_Awoken)
            {
                Messages.Call(c, "OnDestroy");
            }
            c.m_GameObject?.m_Components.Remove(c);
            Unregister(c);
            s_Invokes.RemoveAll(i => !Object.IsAlive(i.target));
        }
    }
}
