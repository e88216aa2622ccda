using System.Collections.Generic;
using System.Linq;

namespace SDK.Achievents.Conditions.Logic
{
    /// <summary>
    /// Completed when every condition in the list is. An empty list is never completed, so an
    /// achievement left with the default condition is not unlocked.
    /// </summary>
    public class And : IAchievementCondition
    {
        public List<IAchievementCondition> Conditions = new List<IAchievementCondition>();

        public bool IsCompleted(SdkController sdk)
        {
            return Conditions != null && Conditions.Count > 0 && Conditions.All(c => c.IsCompleted(sdk));
        }
    }
}
