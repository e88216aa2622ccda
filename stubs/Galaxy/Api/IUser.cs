// Plain stand-in for a sign-in service: GOG Galaxy SDK's IUser (Galaxy.Api): nobody is signed in, sign-in does nothing.
namespace Galaxy.Api
{
    public class IUser
    {
        public void SignInGalaxy()
        {
        }

        public bool SignedIn()
        {
            return false;
        }

        public bool IsLoggedOn()
        {
            return false;
        }

        public GalaxyID GetGalaxyID()
        {
            return new GalaxyID(0);
        }
    }
}
