/*
 * Balance asset for the bomb ability. It holds talent tags for cooldown, range and damage, the
 * bomb and spawner prefabs, explosion tuning, the spawn cap, the drag weight and a runtime unlock
 * flag.
 */
using System;
using UnityEngine;

public class BombDescription : AbilityDescription
{
    public TalentParameterTag CooldownParam;
    public TalentParameterTag RangeParam;
    public TalentParameterTag DamageParam;
    
    [Space] 
    public BombView Bomb;
    public Animator BombSpawnView;
    public DragSettings DragSettings;
    
    public int Radius;
    [Min(0)]
    public int Damage;
    public float Cooldown;
    public float TimeToExplosion;
    public float PhysicExplosionPower;
    
    /// <summary>
    /// Marked NonSerialized, so the flag is not stored with the asset.
    /// </summary>
    [NonSerialized] private bool Unlock;
    
    [Header("Sounds")] 
    public AudioClipContext ExplosionSound;


    public override bool IsUnlocked
    {
        get => Unlock;
        set
        {
            Unlock = value;
            // Every assignment of true raises OnUnlock, even if the ability was already unlocked.
            if (value) OnUnlock.Invoke();
        }
    }

    public event Action OnUnlock = () => { };

    public int MaxCount = 1;

    public int DraggingWeight = 1;
}
