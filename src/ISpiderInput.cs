using System;

/// <summary>
/// Spider controls: OnSpiderInput carries the vertical direction (1 up, -1 down, 0 none), the
/// others are single presses.
/// </summary>
public interface ISpiderInput
{
    event Action<float> OnSpiderInput;
    event Action OnDocking;
    event Action OnUndocking;
    event Action OnPlayerAttaching;
    event Action OnPlayerDeattaching;
    event Action OnShopOpening;
}
