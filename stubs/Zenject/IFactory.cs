// Stand-in for Zenject's IFactory<TValue>: only what src/ uses.
namespace Zenject
{
    public interface IFactory<TValue>
    {
        TValue Create();
    }
}
