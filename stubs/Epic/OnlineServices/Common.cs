// Plain stand-in for a sign-in service: Epic Online Services' Common (Epic.OnlineServices).
namespace Epic.OnlineServices
{
    public static class Common
    {
        // The stand-in never retries an operation, so every result it gives is final.
        public static bool IsOperationComplete(Result result)
        {
            return true;
        }
    }
}
