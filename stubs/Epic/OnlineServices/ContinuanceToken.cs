// Plain stand-in for a sign-in service: Epic Online Services' ContinuanceToken (Epic.OnlineServices).
namespace Epic.OnlineServices
{
    public class ContinuanceToken
    {
    }
}
