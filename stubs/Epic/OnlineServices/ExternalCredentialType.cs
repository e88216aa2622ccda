// Plain stand-in for a sign-in service: Epic Online Services' ExternalCredentialType (Epic.OnlineServices).
namespace Epic.OnlineServices
{
    public enum ExternalCredentialType
    {
        Epic
    }
}
