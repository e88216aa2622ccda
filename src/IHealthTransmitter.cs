/// <summary>
/// Whoever deals a health change; recorded as the changer of the change.
/// </summary>
public interface IHealthTransmitter
{
    string Name { get; }
    TeamTag Team { get; }
}
