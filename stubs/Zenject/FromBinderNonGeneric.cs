// Stand-in for Zenject's FromBinderNonGeneric (BindInterfacesTo / BindInterfacesAndSelfTo): only what src/ uses.
namespace Zenject
{
    public class FromBinderNonGeneric : FromBinder
    {
        internal FromBinderNonGeneric(Binding binding)
            : base(binding)
        {
        }

        public ScopeBinder FromInstance(object instance)
        {
            return SetInstance(instance);
        }
    }
}
