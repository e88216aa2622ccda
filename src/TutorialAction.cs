using System.Collections;

/// <summary>
/// One tutorial step, run as a coroutine by the tutorial runner.
/// </summary>
public abstract class TutorialAction
{
    public abstract IEnumerator Handle(TutorialContext context);
}
