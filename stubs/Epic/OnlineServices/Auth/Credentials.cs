// Plain stand-in for a sign-in service: Epic Online Services' Auth Credentials (Epic.OnlineServices.Auth).
namespace Epic.OnlineServices.Auth
{
    public class Credentials
    {
        public LoginCredentialType Type { get; set; }
        public string Id { get; set; }
        public string Token { get; set; }
        public ExternalCredentialType ExternalType { get; set; }
    }
}
