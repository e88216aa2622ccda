/// <summary>
/// A session part told when a day ends, or when the day count is reset.
/// </summary>
public interface IDayNotifier
{
    void DayEnded(int day);
    void ResetDays(int day);
}
