// Plain stand-in for a sign-in service: Epic Online Services' CreateUserOptions and CreateUserCallbackInfo
// (Epic.OnlineServices.Connect).
namespace Epic.OnlineServices.Connect
{
    public class CreateUserOptions
    {
        public ContinuanceToken ContinuanceToken { get; set; }
    }

    public class CreateUserCallbackInfo
    {
        public Result ResultCode { get; set; }
    }
}
