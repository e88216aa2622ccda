// Plain stand-in for a sign-in service: Epic Online Services' AuthInterface (Epic.OnlineServices.Auth), answering as
// when no EOS client is running: Login calls back at once with Result.NoConnection, and there is no token.
namespace Epic.OnlineServices.Auth
{
    public delegate void OnLoginCallback(LoginCallbackInfo data);

    public class AuthInterface
    {
        internal AuthInterface()
        {
        }

        public void Login(LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            completionDelegate?.Invoke(new LoginCallbackInfo { ResultCode = Result.NoConnection });
        }

        public Result CopyUserAuthToken(CopyUserAuthTokenOptions options, EpicAccountId localUserId,
            out Token outUserAuthToken)
        {
            outUserAuthToken = null;
            return Result.NoConnection;
        }
    }
}
