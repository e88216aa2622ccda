// Plain stand-in for a sign-in service: GOG Galaxy SDK's listener failure reasons (Galaxy.Api).
namespace Galaxy.Api
{
    public enum FailureReason
    {
        FAILURE_REASON_UNDEFINED
    }
}
