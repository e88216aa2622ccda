// Plain stand-in for a sign-in service: Epic Online Services' Auth Token and CopyUserAuthTokenOptions
// (Epic.OnlineServices.Auth).
namespace Epic.OnlineServices.Auth
{
    public class Token
    {
        public string AccessToken { get; set; }
    }

    public class CopyUserAuthTokenOptions
    {
    }
}
