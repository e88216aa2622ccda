// Stand-in internals for Zenject's kernel (InitializableManager, TickableManager, DisposableManager):
// drives the IInitializable / ITickable / IFixedTickable / IDisposable bindings of one context's container.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    internal sealed class ContextKernel
    {
        private readonly List<IInitializable> initializables;
        private readonly List<ITickable> tickables;
        private readonly List<IFixedTickable> fixedTickables;
        private readonly List<IDisposable> disposables;
        private bool initialized;
        private bool disposed;

        // Runs the context start on the container (pending injections, NonLazy), then resolves every local
        // binding whose contracts include one of the kernel interfaces, in binding order.
        public ContextKernel(DiContainer container)
        {
            container.ResolveRoots();
            initializables = container.ResolveLocal<IInitializable>();
            tickables = container.ResolveLocal<ITickable>();
            fixedTickables = container.ResolveLocal<IFixedTickable>();
            disposables = container.ResolveLocal<IDisposable>();
        }

        public void Initialize()
        {
            if (initialized)
                return;
            initialized = true;
            foreach (IInitializable initializable in initializables)
                initializable.Initialize();
        }

        public void Tick()
        {
            if (!initialized || disposed)
                return;
            foreach (ITickable tickable in tickables)
                tickable.Tick();
        }

        public void FixedTick()
        {
            if (!initialized || disposed)
                return;
            foreach (IFixedTickable tickable in fixedTickables)
                tickable.FixedTick();
        }

        // Reverse binding order; one failing Dispose does not stop the others.
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            for (int i = disposables.Count - 1; i >= 0; i--)
            {
                try
                {
                    disposables[i].Dispose();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
