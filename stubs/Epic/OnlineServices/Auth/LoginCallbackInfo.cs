// Plain stand-in for a sign-in service: Epic Online Services' Auth LoginCallbackInfo (Epic.OnlineServices.Auth).
namespace Epic.OnlineServices.Auth
{
    public class LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public EpicAccountId LocalUserId { get; set; }
    }
}
