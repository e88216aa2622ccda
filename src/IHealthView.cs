/// <summary>
/// The component on a unit's root that exposes its health receiver and health to child views.
/// </summary>
public interface IHealthView
{
    IHealthReceiver Receiver { get; }

    /// <summary>
    /// By default the health of the receiver; null while there is no receiver yet.
    /// </summary>
    HealthEntity HealthEntity => Receiver?.Health;
}
