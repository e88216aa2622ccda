/// <summary>
/// A condition a hint checks before it is shown.
/// </summary>
public interface IInputCondition
{
    bool IsMet();
}
