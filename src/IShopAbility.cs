using System;

/// <summary>
/// An ability bought as a shop relic and fired from the HUD by the relic id.
/// </summary>
public interface IShopAbility
{
    string Id { get; }

    /// <summary>
    /// The callback tells the HUD icon whether the ability can be activated now.
    /// </summary>
    void Init(Action<bool> changeCanActivateAbilityState);

    /// <summary>
    /// Fires the ability and returns its cooldown in seconds, 0 when nothing was fired.
    /// </summary>
    float Activate();
}
