// Plain stand-in for a sign-in service: GOG Galaxy SDK's ListenerType (Galaxy.Api): only what src/ uses.
namespace Galaxy.Api
{
    public enum ListenerType
    {
        STATS_AND_ACHIEVEMENTS_STORE,
        USER_STATS_AND_ACHIEVEMENTS_RETRIEVE
    }
}
