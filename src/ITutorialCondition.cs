/// <summary>
/// Tests whether a tutorial condition holds for the given tutorial context.
/// </summary>
public interface ITutorialCondition
{
	bool IsMet(TutorialContext context);
}
