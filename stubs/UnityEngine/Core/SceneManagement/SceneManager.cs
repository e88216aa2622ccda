// Stand-in for UnityEngine.SceneManagement's SceneManager (UnityEngine.CoreModule): only what src/ uses, plus
// RegisterScene for the host: a scene is a builder registered under a name and build index. Loads and unloads
// asked for during a frame happen at the start of the next one. Loading runs the builder with the new scene as
// the target of new GameObjects and holds back Awake/OnEnable of what it creates until it returns; then they
// run in [DefaultExecutionOrder] order, then sceneLoaded fires. A Single load first unloads the other scenes
// (objects marked DontDestroyOnLoad stay). LoadScene (for the host) works like LoadSceneAsync.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private sealed class Pending
        {
            internal AsyncOperation op;
            internal string name;
            internal LoadSceneMode mode;
            internal SceneData unload;
        }

        private static readonly Dictionary<string, (int index, Action<Scene> build)> s_Registered =
            new Dictionary<string, (int, Action<Scene>)>();
        private static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly List<Pending> s_Pending = new List<Pending>();
        private static SceneData s_DontDestroy;
        internal static SceneData s_Active;
        internal static SceneData s_Building;

        static SceneManager()
        {
            ResetState();
        }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        // Stand-in API for the host: `build` creates the scene's objects (they land in the scene it is given).
        public static void RegisterScene(string name, int buildIndex, Action<Scene> build) =>
            s_Registered[name] = (buildIndex, build);

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !s_Registered.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add(new Pending { op = op, name = sceneName, mode = mode });
            return op;
        }

        // Null when the scene is not loaded or is the last loaded scene (Unity does not unload that one).
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || s_Loaded.Count <= 1 || scene.m_Data == s_DontDestroy)
            {
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add(new Pending { op = op, unload = scene.m_Data });
            return op;
        }

        public static Scene GetActiveScene() => new Scene(s_Active);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.m_Data == s_DontDestroy)
            {
                return false;
            }
            ChangeActive(scene.m_Data);
            return true;
        }

        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.FirstOrDefault(s => s.name == name));

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null || !scene.isLoaded || go.m_Transform.m_Parent != null)
            {
                Debug.LogError("MoveGameObjectToScene needs a root GameObject and a loaded scene.");
                return;
            }
            Engine.SetScene(go, scene.m_Data);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null || go.m_Scene == null)
            {
                return;
            }
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            s_DontDestroy ??= new SceneData("DontDestroyOnLoad", -1) { isLoaded = true };
            Engine.SetScene(go, s_DontDestroy);
        }

        private static string NameOf(int buildIndex) =>
            s_Registered.FirstOrDefault(p => p.Value.index == buildIndex).Key;

        private static void ChangeActive(SceneData next)
        {
            SceneData previous = s_Active;
            s_Active = next;
            if (previous != next)
            {
                Raise(() => activeSceneChanged?.Invoke(new Scene(previous), new Scene(next)));
            }
        }

        private static void Raise(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Engine.ReportException(e, null);
            }
        }

        // Start of a frame: runs the operations asked for before it. A load held by allowSceneActivation = false
        // stays at progress 0.9 and holds back the operations behind it.
        internal static void ProcessPending()
        {
            foreach (Pending p in s_Pending.ToArray())
            {
                if (p.unload == null && !p.op.allowSceneActivation)
                {
                    p.op.Hold();
                    return;
                }
                s_Pending.Remove(p);
                if (p.unload != null)
                {
                    Unload(p.unload);
                    if (s_Active == p.unload)
                    {
                        ChangeActive(s_Loaded.FirstOrDefault());
                    }
                }
                else
                {
                    Load(p.name, p.mode);
                }
                p.op.Complete();
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            (int index, Action<Scene> build) = s_Registered[name];
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Loaded.ToArray())
                {
                    Unload(old);
                }
            }
            SceneData scene = new SceneData(name, index) { isLoaded = true };
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single)
            {
                ChangeActive(scene);
                Time.LevelLoaded();
            }
            SceneData outer = s_Building;
            s_Building = scene;
            Engine.BeginDefer();
            try
            {
                build?.Invoke(new Scene(scene));
            }
            catch (Exception e)
            {
                Engine.ReportException(e, null);
            }
            finally
            {
                s_Building = outer;
                Engine.EndDefer(true);
            }
            Raise(() => sceneLoaded?.Invoke(new Scene(scene), mode));
        }

        private static void Unload(SceneData scene)
        {
            foreach (GameObject root in new Scene(scene).GetRootGameObjects())
            {
                Engine.DestroyNow(root);
            }
            scene.isLoaded = false;
            s_Loaded.Remove(scene);
        }

        // Engine.Reset: no scenes but an empty untitled one (active), no registrations, no handlers.
        internal static void ResetState()
        {
            s_Registered.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            s_DontDestroy = null;
            s_Building = null;
            sceneLoaded = null;
            activeSceneChanged = null;
            s_Active = new SceneData("Untitled", -1) { isLoaded = true };
            s_Loaded.Add(s_Active);
        }
    }
}
