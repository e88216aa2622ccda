// Stand-in for Zenject's MonoInstaller and MonoInstaller<TDerived>: only what src/ uses.
using UnityEngine;

namespace Zenject
{
    // A component whose InstallBindings adds bindings to the container of the context that lists it.
    public class MonoInstaller : MonoBehaviour
    {
        // Set when the context injects the installer, just before InstallBindings.
        [Inject]
        protected DiContainer Container { get; private set; }

        public virtual void InstallBindings()
        {
        }
    }

    public class MonoInstaller<TDerived> : MonoInstaller
        where TDerived : MonoInstaller<TDerived>
    {
    }
}
