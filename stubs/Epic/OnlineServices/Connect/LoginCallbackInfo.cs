// Plain stand-in for a sign-in service: Epic Online Services' Connect LoginCallbackInfo (Epic.OnlineServices.Connect).
namespace Epic.OnlineServices.Connect
{
    public class LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public ProductUserId LocalUserId { get; set; }
        public ContinuanceToken ContinuanceToken { get; set; }
    }
}
