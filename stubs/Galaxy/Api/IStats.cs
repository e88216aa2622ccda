// Plain stand-in for a sign-in service: GOG Galaxy SDK's IStats (Galaxy.Api).
// Nothing is stored or read; achievements stay locked and stats read 0.
namespace Galaxy.Api
{
    public class IStats
    {
        public void SetAchievement(string name)
        {
        }

        public void GetAchievement(string name, ref bool unlocked, ref uint unlockTime)
        {
            unlocked = false;
            unlockTime = 0;
        }

        public void SetStatInt(string name, int value)
        {
        }

        public int GetStatInt(string name)
        {
            return 0;
        }

        public void StoreStatsAndAchievements()
        {
        }

        public void ResetStatsAndAchievements()
        {
        }

        public void RequestUserStatsAndAchievements()
        {
        }

        public void RequestUserStatsAndAchievements(GalaxyID userID, IUserStatsAndAchievementsRetrieveListener listener)
        {
        }
    }
}
