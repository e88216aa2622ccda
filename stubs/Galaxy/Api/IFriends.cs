// Plain stand-in for a sign-in service: GOG Galaxy SDK's IFriends (Galaxy.Api).
// Nobody is signed in, so no persona name.
namespace Galaxy.Api
{
    public class IFriends
    {
        public string GetPersonaName()
        {
            return string.Empty;
        }
    }
}
