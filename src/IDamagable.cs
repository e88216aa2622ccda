using System;

/// <summary>
/// Something in the level that can be destroyed.
/// </summary>
public interface IDamagable
{
    event Action<IDamagable> OnDeath;
}
