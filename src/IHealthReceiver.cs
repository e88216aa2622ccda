/// <summary>
/// Something with health that damage and healing can be applied to.
/// </summary>
public interface IHealthReceiver
{
    string Name { get; }
    TeamTag Team { get; }
    HealthEntity Health { get; }
}
