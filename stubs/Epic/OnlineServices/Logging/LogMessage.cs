// Plain stand-in for a sign-in service: Epic Online Services' LogMessage (Epic.OnlineServices.Logging).
namespace Epic.OnlineServices.Logging
{
    public class LogMessage
    {
        public string Message { get; set; }
    }
}
