// Plain stand-in for a sign-in service: Epic Online Services' LogCategory and LogLevel (Epic.OnlineServices.Logging):
// only what src/ uses.
namespace Epic.OnlineServices.Logging
{
    public enum LogCategory
    {
        AllCategories
    }

    public enum LogLevel
    {
        Off,
        VeryVerbose
    }
}
