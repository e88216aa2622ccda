using System;
using UnityEngine;

/// <summary>
/// Health of a unit, a hub block, a boss part or the boss: Current runs from zero to Max. Armor is
/// taken off every hit short of Current before it lowers Current, and healing never raises Current
/// above Max.
/// OnDeath fires once, when Current first reaches zero; a dead entity ignores changes until it is
/// revived. While IsImmortal is set, damage and Kill have no effect.
/// </summary>
[Serializable]
public class HealthEntity
{
    [SerializeField]
    private float MaxValue;
    [SerializeField]
    private float CurrentValue;
    [SerializeField]
    private float ArmorValue;
    [SerializeField]
    private bool InstantKillable;

    public event Action<HealthChangeContext> OnChanged;
    public event Action<HealthChangeContext> OnDeath;
    public event Action<HealthChangeContext> OnResurrection;

    public float Max => MaxValue;
    public float Current => CurrentValue;
    public float Armor => ArmorValue;

    /// <summary>
    /// The span of the health scale, from zero to Max, so Current / Delta is the health fraction.
    /// </summary>
    public float Delta => MaxValue;

    public bool IsAlive => CurrentValue > 0;
    public bool IsImmortal { get; set; }
    public bool IsInstantKillable => InstantKillable;

    public HealthEntity(float max, float current) : this(max, current, 0, false)
    {
    }

    public HealthEntity(float max, float current, float armor, bool isInstantKillable)
    {
        MaxValue = max;
        CurrentValue = Mathf.Clamp(current, 0, max);
        ArmorValue = armor;
        InstantKillable = isInstantKillable;
    }

    /// <summary>
    /// Applies the context's Delta: negative for damage, which Armor lessens down to nothing unless
    /// it takes all of Current (as HealthActions.Kill deals), positive for healing. The context then
    /// holds the change actually taken. OnChanged is raised for every change a living entity takes,
    /// then OnDeath if it brought Current to zero.
    /// </summary>
    public void Change(HealthChangeContext context)
    {
        if (!IsAlive)
        {
            return;
        }

        float delta = context.Delta;
        if (delta < 0)
        {
            if (IsImmortal)
            {
                return;
            }

            // Example: a hit of 10 on armor 3 takes 7; a hit of 2 on armor 3 takes nothing; a hit of
            // all of Current, as HealthActions.Kill deals, kills through the armor.
            if (CurrentValue + delta > 0)
            {
                delta = Mathf.Min(delta + ArmorValue, 0);
            }
        }

        Raise(context, CurrentValue + delta);
    }

    /// <summary>
    /// Brings a living, mortal entity to zero whatever the sign of the context's Delta and the
    /// armor; the context then holds the health lost.
    /// </summary>
    public void Kill(HealthChangeContext context)
    {
        if (!IsAlive || IsImmortal)
        {
            return;
        }

        Raise(context, 0);
    }

    /// <summary>
    /// Refills Current to the given fraction of Max, dead or alive, and raises OnResurrection.
    /// </summary>
    public void Revive(IHealthReceiver victim, float fraction = 1f)
    {
        float previous = CurrentValue;
        CurrentValue = Mathf.Clamp(MaxValue * fraction, 0, MaxValue);
        OnResurrection?.Invoke(new HealthChangeContext(null, victim, CurrentValue - previous, default));
    }

    /// <summary>
    /// Sets Current directly, within zero and Max, and raises the events as a change would.
    /// </summary>
    public void Set(float current, IHealthReceiver victim)
    {
        bool wasAlive = IsAlive;
        float previous = CurrentValue;
        CurrentValue = Mathf.Clamp(current, 0, MaxValue);

        HealthChangeContext context = new HealthChangeContext(null, victim, CurrentValue - previous, default);
        OnChanged?.Invoke(context);
        if (wasAlive && !IsAlive)
        {
            OnDeath?.Invoke(context);
        }
    }

    /// <summary>
    /// Resizes the scale without raising events; Current is kept within zero and the new Max.
    /// </summary>
    public void SetHealth(float max, float current)
    {
        MaxValue = max;
        CurrentValue = Mathf.Clamp(current, 0, max);
    }

    private void Raise(HealthChangeContext context, float current)
    {
        float previous = CurrentValue;
        CurrentValue = Mathf.Clamp(current, 0, MaxValue);
        context.Delta = CurrentValue - previous;

        OnChanged?.Invoke(context);
        if (!IsAlive)
        {
            OnDeath?.Invoke(context);
        }
    }
}
