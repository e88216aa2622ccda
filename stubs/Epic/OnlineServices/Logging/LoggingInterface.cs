// Plain stand-in for a sign-in service: Epic Online Services' LoggingInterface (Epic.OnlineServices.Logging).
// Without an EOS client no message is ever logged, so the callback is kept but never called.
namespace Epic.OnlineServices.Logging
{
    public delegate void LogMessageFunc(LogMessage message);

    public static class LoggingInterface
    {
        private static LogMessageFunc Callback;

        public static Result SetLogLevel(LogCategory logCategory, LogLevel logLevel)
        {
            return Result.Success;
        }

        public static Result SetCallback(LogMessageFunc callback)
        {
            Callback = callback;
            return Result.Success;
        }
    }
}
