// Plain stand-in for a sign-in service: GOG Galaxy SDK's GlobalAuthListener (Galaxy.Api).
// Without a client no sign-in result ever arrives, so its methods are never called.
namespace Galaxy.Api
{
    public abstract class GlobalAuthListener : IGalaxyListener
    {
        public abstract void OnAuthSuccess();

        public abstract void OnAuthFailure(FailureReason failureReason);

        public abstract void OnAuthLost();
    }
}
