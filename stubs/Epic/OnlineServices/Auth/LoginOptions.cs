// Plain stand-in for a sign-in service: Epic Online Services' Auth LoginOptions (Epic.OnlineServices.Auth).
namespace Epic.OnlineServices.Auth
{
    public class LoginOptions
    {
        public Credentials Credentials { get; set; }
        public AuthScopeFlags ScopeFlags { get; set; }
    }
}
