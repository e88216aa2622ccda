// Stand-in for Zenject's ProjectContext: the root container of the run, on a DontDestroyOnLoad GameObject.
// Host use:
//   ProjectContext context = ProjectContext.Create();            // inactive "ProjectContext" GameObject
//   var utils = context.gameObject.AddComponent<ProjectUtilsInstaller>();  // fill its fields, then
//   context.Installers.Add(utils);                                // ... the other installers
//   (optional) child GameObjects of context.transform: their components are injected before their Awake
//   context.Install();
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class ProjectContext : MonoBehaviour
    {
        private static ProjectContext instance;

        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        private ContextKernel kernel;

        // The live project context, or null before Create (and after it is destroyed).
        public static ProjectContext Instance => instance == null ? null : instance;

        public DiContainer Container { get; private set; }

        public static ProjectContext Create()
        {
            if (instance != null)
                throw new InvalidOperationException("Zenject: a ProjectContext already exists.");
            var gameObject = new GameObject("ProjectContext");
            gameObject.SetActive(false);
            Object.DontDestroyOnLoad(gameObject);
            instance = gameObject.AddComponent<ProjectContext>();
            return instance;
        }

        // Runs the installers (each injected first), injects every other MonoBehaviour under this GameObject,
        // resolves the NonLazy and kernel bindings, activates the GameObject (Awake of its children), then
        // calls Initialize on the IInitializables.
        public void Install()
        {
            if (Container != null)
                throw new InvalidOperationException("Zenject: ProjectContext.Install was already called.");
            Container = new DiContainer();
            List<MonoInstaller> installers = Installers.Where(i => i != null).ToList();
            foreach (MonoInstaller installer in installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }

            foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (behaviour != this && !installers.Contains(behaviour))
                    Container.QueueForInject(behaviour);
            }

            kernel = new ContextKernel(Container);
            gameObject.SetActive(true);
            kernel.Initialize();
        }

        private void Update()
        {
            kernel?.Tick();
        }

        private void FixedUpdate()
        {
            kernel?.FixedTick();
        }

        private void OnDestroy()
        {
            kernel?.Dispose();
            if (ReferenceEquals(instance, this))
                instance = null;
        }
    }
}
