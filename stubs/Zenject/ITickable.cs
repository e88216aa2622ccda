// Stand-in for Zenject's ITickable: ticked by the context every frame (Update).
namespace Zenject
{
    public interface ITickable
    {
        void Tick();
    }
}
