// Plain stand-in for a sign-in service: Epic Online Services' Connect LoginOptions and Credentials
// (Epic.OnlineServices.Connect).
namespace Epic.OnlineServices.Connect
{
    public class LoginOptions
    {
        public Credentials Credentials { get; set; }
    }

    public class Credentials
    {
        public ExternalCredentialType Type { get; set; }
        public string Token { get; set; }
    }
}
