// Plain stand-in for a sign-in service: GOG Galaxy SDK's IUserStatsAndAchievementsRetrieveListener (Galaxy.Api).
namespace Galaxy.Api
{
    public abstract class IUserStatsAndAchievementsRetrieveListener : IGalaxyListener
    {
        public abstract void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID);

        public abstract void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason);
    }
}
