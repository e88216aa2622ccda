/*
 * Tests whether an achievement condition is completed, using the SDK controller to check.
 */
namespace SDK
{
	public interface IAchievementCondition
	{
		bool IsCompleted(SdkController sdk);
	}
}
