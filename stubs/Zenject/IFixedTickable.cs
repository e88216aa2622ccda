// Stand-in for Zenject's IFixedTickable: ticked by the context every fixed step (FixedUpdate).
namespace Zenject
{
    public interface IFixedTickable
    {
        void FixedTick();
    }
}
