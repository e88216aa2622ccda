namespace SDK.Achievents.Conditions
{
    /// <summary>
    /// Completed when the stat's current value passes the comparison, e.g. GreaterOrEqual 5 once the
    /// stat reaches 5. Without a stat it is never completed.
    /// </summary>
    public class StatCondition : IAchievementCondition
    {
        public Stat Stat;
        public Comparator<int> Value = new Comparator<int> { Operator = CompareOperator.GreaterOrEqual };

        public bool IsCompleted(SdkController sdk)
        {
            return Stat != null && Value.IsMet(sdk.StatGet(Stat));
        }
    }
}
