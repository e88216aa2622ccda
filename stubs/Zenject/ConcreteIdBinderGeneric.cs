// Stand-in for Zenject's ConcreteIdBinderGeneric<TContract> (what Bind<T>() returns): only what src/ uses.
namespace Zenject
{
    public class ConcreteIdBinderGeneric<TContract> : FromBinder
    {
        internal ConcreteIdBinderGeneric(Binding binding)
            : base(binding)
        {
        }

        // Only an [Inject(Id = ...)] with an equal id gets this binding; plain requests skip it.
        public ConcreteIdBinderGeneric<TContract> WithId(object identifier)
        {
            Binding.Id = identifier;
            return this;
        }

        public ScopeBinder FromInstance(TContract instance)
        {
            return SetInstance(instance);
        }
    }
}
