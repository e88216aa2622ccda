// Plain stand-in for a sign-in service: Epic Online Services' ClientCredentials (Epic.OnlineServices.Platform).
namespace Epic.OnlineServices.Platform
{
    public class ClientCredentials
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }
}
