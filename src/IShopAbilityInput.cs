using System;

/// <summary>
/// Raised with the number of the shop ability whose button was pressed.
/// </summary>
public interface IShopAbilityInput
{
    event Action<int> OnAbilityShot;
}
