// Plain stand-in for a sign-in service: GOG Galaxy SDK's IListenerRegistrar (Galaxy.Api).
// Keeps nothing, since no event ever arrives without a client.
namespace Galaxy.Api
{
    public class IListenerRegistrar
    {
        public void Register(ListenerType listenerType, IGalaxyListener listener)
        {
        }

        public void Unregister(ListenerType listenerType, IGalaxyListener listener)
        {
        }
    }
}
