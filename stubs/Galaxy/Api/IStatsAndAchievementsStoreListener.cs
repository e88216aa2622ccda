// Plain stand-in for a sign-in service: GOG Galaxy SDK's IStatsAndAchievementsStoreListener (Galaxy.Api).
namespace Galaxy.Api
{
    public abstract class IStatsAndAchievementsStoreListener : IGalaxyListener
    {
        public abstract void OnUserStatsAndAchievementsStoreSuccess();

        public abstract void OnUserStatsAndAchievementsStoreFailure(FailureReason failureReason);
    }
}
