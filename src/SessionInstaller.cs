/*
 * Installs no bindings.
 */
using Zenject;

public class SessionInstaller : MonoInstaller<SessionInstaller>
{
    public override void InstallBindings()
    {
    }
}
