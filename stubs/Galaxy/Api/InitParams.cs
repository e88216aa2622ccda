// Plain stand-in for a sign-in service: GOG Galaxy SDK's InitParams (Galaxy.Api), the credentials given to Init.
namespace Galaxy.Api
{
    public class InitParams
    {
        public InitParams(string clientID, string clientSecret)
        {
        }
    }
}
