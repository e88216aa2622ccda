// Stand-in for Zenject's From... binder step shared by all bind forms: only what src/ uses.
using System;
using UnityEngine;

namespace Zenject
{
    public class FromBinder : ScopeBinder
    {
        internal FromBinder(Binding binding)
            : base(binding)
        {
        }

        // Each instance made by the binding is a copy of the asset (Object.Instantiate), then injected.
        public ScopeBinder FromScriptableObject(ScriptableObject resource)
        {
            return FromAssetCopy(resource);
        }

        public ScopeBinder FromNewScriptableObject(ScriptableObject resource)
        {
            return FromAssetCopy(resource);
        }

        private ScopeBinder FromAssetCopy(ScriptableObject resource)
        {
            if (resource == null)
                throw new InvalidOperationException($"Zenject: null ScriptableObject given for {Binding.ConcreteType.Name}.");
            Binding.ConcreteType = resource.GetType();
            Binding.Container.CheckAssignable(Binding, Binding.ConcreteType);
            Binding.Source = BindingSource.ScriptableObjectCopy;
            Binding.Instance = resource;
            return this;
        }

        internal ScopeBinder SetInstance(object instance)
        {
            if (instance == null || (instance is UnityEngine.Object o && o == null))
                throw new InvalidOperationException($"Zenject: null instance given to FromInstance for {Binding.ConcreteType.Name}.");
            Binding.Container.CheckAssignable(Binding, instance.GetType());
            Binding.ConcreteType = instance.GetType();
            Binding.Source = BindingSource.Instance;
            Binding.Instance = instance;
            Binding.Container.QueueForInject(instance);
            return this;
        }
    }
}
