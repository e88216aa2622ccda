/// <summary>
/// Checks whether a unit entity has completed a target, given an extra value of type T.
/// </summary>
public interface ITarget<T>
{
	bool CheckCompleted(IUnitEntity entity, T custom);
}
