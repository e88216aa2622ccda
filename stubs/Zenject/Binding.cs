// Stand-in internals for Zenject: one binding of a DiContainer (contracts, id, how the instance is made, scope).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    internal enum BindingSource
    {
        New,
        Instance,
        ScriptableObjectCopy,
        Factory,
    }

    internal enum BindingScope
    {
        Transient,
        Cached,
        Single,
    }

    internal sealed class Binding
    {
        public DiContainer Container;
        public readonly List<Type> Contracts = new List<Type>();
        public Type ConcreteType;
        public object Id;
        public BindingSource Source = BindingSource.New;
        // The FromInstance value, or the ScriptableObject asset that is copied.
        public object Instance;
        public BindingScope Scope = BindingScope.Transient;
        public bool NonLazy;
        public bool CopyIntoDirectSubContainers;

        private bool hasCached;
        private object cached;
        private bool creating;

        public bool Matches(Type contract, object id)
        {
            return Contracts.Contains(contract) && Equals(Id, id);
        }

        // The copy made for a direct subcontainer: same recipe, its own instance.
        public Binding CopyTo(DiContainer container)
        {
            var copy = new Binding
            {
                Container = container,
                ConcreteType = ConcreteType,
                Id = Id,
                Source = Source,
                Instance = Instance,
                Scope = Scope,
                NonLazy = NonLazy,
            };
            copy.Contracts.AddRange(Contracts);
            return copy;
        }

        public object GetInstance()
        {
            if (Source == BindingSource.Instance)
            {
                Container.LazyInject(Instance);
                return Instance;
            }

            if (Scope == BindingScope.Single)
                return Container.GetSingleton(this);

            if (Scope == BindingScope.Cached)
            {
                if (!hasCached)
                {
                    Create(o =>
                    {
                        cached = o;
                        hasCached = true;
                    });
                }
                return cached;
            }

            return Create(null);
        }

        // Makes a new instance. onConstructed runs before member injection, so [Inject] fields of two
        // cached instances may point at each other; a constructor cycle throws.
        public object Create(Action<object> onConstructed)
        {
            // Zenject reports such a cycle with a ZenjectException; this stub throws
            // InvalidOperationException instead.
            if (creating)
                throw new InvalidOperationException($"Zenject: circular dependency while creating {ConcreteType.Name}.");
            creating = true;
            try
            {
                switch (Source)
                {
                    case BindingSource.ScriptableObjectCopy:
                    {
                        Object copy = Object.Instantiate((Object)Instance);
                        onConstructed?.Invoke(copy);
                        Container.Inject(copy);
                        return copy;
                    }
                    case BindingSource.Factory:
                    {
                        object factory = Container.Instantiate(ConcreteType, null, onConstructed);
                        ((IPlaceholderFactory)factory).Container = Container;
                        return factory;
                    }
                    default:
                        return Container.Instantiate(ConcreteType, null, onConstructed);
                }
            }
            finally
            {
                creating = false;
            }
        }
    }
}
