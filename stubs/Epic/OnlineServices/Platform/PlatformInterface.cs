// Plain stand-in for a sign-in service: Epic Online Services' PlatformInterface (Epic.OnlineServices.Platform),
// answering as when no EOS client is running: Initialize fails with Result.NoConnection and Create returns null.
namespace Epic.OnlineServices.Platform
{
    public class PlatformInterface
    {
        private PlatformInterface()
        {
        }

        public static Result Initialize(InitializeOptions options)
        {
            return Result.NoConnection;
        }

        public static PlatformInterface Create(Options options)
        {
            return null;
        }

        public static Result Shutdown()
        {
            return Result.Success;
        }

        public Result CheckForLauncherAndRestart()
        {
            return Result.NoConnection;
        }

        public void Tick()
        {
        }

        public void Release()
        {
        }

        public Auth.AuthInterface GetAuthInterface()
        {
            return new Auth.AuthInterface();
        }

        public Connect.ConnectInterface GetConnectInterface()
        {
            return new Connect.ConnectInterface();
        }
    }
}
