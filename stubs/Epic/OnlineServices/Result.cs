// Plain stand-in for a sign-in service: Epic Online Services' Result (Epic.OnlineServices): only what src/ uses, plus
// NoConnection, the answer of every call of the stand-in (no EOS client is running).
namespace Epic.OnlineServices
{
    public enum Result
    {
        Success,
        NoConnection,
        InvalidUser,
        AlreadyConfigured
    }
}
