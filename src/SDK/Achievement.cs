/*
 * An achievement is a tag that carries a completion condition, which defaults to a new And
 * condition.
 */
using SDK.Achievents.Conditions.Logic;

namespace SDK
{
    public class Achievement : Balance.Tag
    {
        public IAchievementCondition Condition = new SDK.Achievents.Conditions.Logic.And();
    }
}
