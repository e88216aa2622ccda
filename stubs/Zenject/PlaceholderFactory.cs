// Stand-in for Zenject's PlaceholderFactory<...>: only what src/ uses.
namespace Zenject
{
    // Set up by the container that made the factory (BindFactory).
    internal interface IPlaceholderFactory
    {
        DiContainer Container { get; set; }
    }

    // src/ only derives from it (SessionEntity.Factory); nothing binds or calls it.
    public class PlaceholderFactory<TValue>
    {
    }

    // Create makes a TValue through the binding's container; the two arguments go to the constructor
    // (or [Inject] members) by type, everything else is resolved.
    public class PlaceholderFactory<TParam1, TParam2, TValue> : IPlaceholderFactory
    {
        DiContainer IPlaceholderFactory.Container { get; set; }

        public virtual TValue Create(TParam1 param1, TParam2 param2)
        {
            DiContainer container = ((IPlaceholderFactory)this).Container;
            if (container == null)
                throw new System.InvalidOperationException($"Zenject: {GetType().Name} was not made by a container (use BindFactory).");
            return (TValue)container.Instantiate(typeof(TValue), new[]
            {
                new ExtraArg(typeof(TParam1), param1),
                new ExtraArg(typeof(TParam2), param2),
            }, null);
        }
    }
}
