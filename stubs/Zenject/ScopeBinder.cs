// Stand-in for the tail of Zenject's binder chain (scope, NonLazy, copy into subcontainers): only what src/ uses.
namespace Zenject
{
    public class ScopeBinder
    {
        internal readonly Binding Binding;

        internal ScopeBinder(Binding binding)
        {
            Binding = binding;
        }

        // One instance per container and concrete type, shared by every contract of the binding.
        public ScopeBinder AsSingle()
        {
            Binding.Scope = BindingScope.Single;
            return this;
        }

        // One instance per binding.
        public ScopeBinder AsCached()
        {
            Binding.Scope = BindingScope.Cached;
            return this;
        }

        // Resolved when the context starts, even if nothing asks for it.
        public ScopeBinder NonLazy()
        {
            Binding.NonLazy = true;
            return this;
        }

        // The binding stays here and each direct subcontainer gets its own copy (its own instance).
        public ScopeBinder CopyIntoDirectSubContainers()
        {
            Binding.CopyIntoDirectSubContainers = true;
            return this;
        }
    }
}
