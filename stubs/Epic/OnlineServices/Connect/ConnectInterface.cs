// Plain stand-in for a sign-in service: Epic Online Services' ConnectInterface (Epic.OnlineServices.Connect), answering
// as when no EOS client is running: Login and CreateUser call back at once with Result.NoConnection.
namespace Epic.OnlineServices.Connect
{
    public delegate void OnLoginCallback(LoginCallbackInfo data);

    public delegate void OnCreateUserCallback(CreateUserCallbackInfo data);

    public class ConnectInterface
    {
        internal ConnectInterface()
        {
        }

        public void Login(LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            completionDelegate?.Invoke(new LoginCallbackInfo { ResultCode = Result.NoConnection });
        }

        public void CreateUser(CreateUserOptions options, object clientData, OnCreateUserCallback completionDelegate)
        {
            completionDelegate?.Invoke(new CreateUserCallbackInfo { ResultCode = Result.NoConnection });
        }
    }
}
