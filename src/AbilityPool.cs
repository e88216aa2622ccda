/*
 * Injects a value using the static container, or the project context's container when that is
 * null.
 */
using Zenject;

public static class AbilityPool
{
    [Inject]
    private static DiContainer Container;

    public static void Inject<T>(T value)
    {
        (Container ?? ProjectContext.Instance.Container).Inject(value);
    }
}
