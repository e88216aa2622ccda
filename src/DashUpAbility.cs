using Zenject;

/// <summary>
/// The upward spider dash: the same dash as DashDownAbility with the "Up" relic description.
/// </summary>
public class DashUpAbility : DashDownAbility
{
    [Inject(Id = "Up")]
    private DashDownDescription UpDescription;

    protected override DashDownDescription Description => UpDescription;
    protected override bool IsUp => true;
}
