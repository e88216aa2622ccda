// Stand-in for Zenject's IInitializable: called once by the context after its bindings are resolved.
namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }
}
