/*
 * Declares two SDK contracts: integer stats that can be read, set, stored and reset, and
 * achievements that can be read, set, reset and synced.
 */
namespace SDK
{
	public interface ISdkStats
	{
		int StatGet(Stat stat);
		void StatSet(Stat stat, int value);
		void StatsStore();
		void StatsReset();
	}

	public interface ISdkAchievements
	{
		bool AchievementGet(Achievement ach);
		void AchievementSet(Achievement ach);
		void AchievementsReset();
		void AchievementsSync();
	}
}
