// Plain stand-in for a sign-in service: Epic Online Services' EpicAccountId (Epic.OnlineServices).
// Nobody signs in, so none is ever handed out.
namespace Epic.OnlineServices
{
    public class EpicAccountId
    {
    }
}
