// Stand-in for Zenject's SceneContext: the container of one scene, a child of the ProjectContext's.
// Host use, inside the scene's builder: add it to a GameObject and list the scene's installers
//   var context = new GameObject("SceneContext").AddComponent<SceneContext>();
//   context.Installers.Add(context.gameObject.AddComponent<GameEntitiesInstaller>());
// Its Awake comes first (order -9999) and injects every object of the scene before their own Awake.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        private ContextKernel kernel;

        public DiContainer Container { get; private set; }

        private void Awake()
        {
            ProjectContext project = ProjectContext.Instance;
            if (project == null || project.Container == null)
                throw new InvalidOperationException($"Zenject: the SceneContext of scene '{gameObject.scene.name}' needs a "
                    + "ProjectContext; create and install it first (ProjectContext.Create(), then Install()).");

            Container = project.Container.CreateSubContainer();
            List<MonoInstaller> installers = Installers.Where(i => i != null).ToList();
            foreach (MonoInstaller installer in installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }

            foreach (GameObject root in gameObject.scene.GetRootGameObjects())
            {
                foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    if (behaviour != this && !installers.Contains(behaviour))
                        Container.QueueForInject(behaviour);
                }
            }

            kernel = new ContextKernel(Container);
        }

        // Like Zenject's kernel: Initialize in Start, once every scene object has had its Awake.
        private void Start()
        {
            kernel?.Initialize();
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
        }
    }
}
