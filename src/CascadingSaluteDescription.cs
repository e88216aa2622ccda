/*
 * Balance asset for the cascading salute ability. It holds the fragmentation tag, attack action,
 * launch sound, cooldown and health threshold, plus a runtime unlock flag.
 */
using System;
using UnityEngine;

public class CascadingSaluteDescription : AbilityDescription
{
    public TalentParameterTag FragmentationParam;

    [Header("Cheats on key C")] 
	public bool CheatsEnabled = false;

    [Header("Attack Action")] 
    public ITurretInputAction AttackAction;
    public AudioClipContext FlyBomb;

    [NonSerialized] private bool Unlock;

    public override bool IsUnlocked
    {
        get => Unlock;
        set
        {
            Unlock = value;
            // Every assignment of true raises OnUnlock; false only clears the flag.
            if (value) OnUnlock.Invoke();
        }
    }

    [Header("Ability")]
    public float Cooldown = 90f;
    /// <summary>
    /// This is a fraction of full health, and the entity compares it with the spider's health ratio
    /// before and after a hit.
    /// </summary>
    public float HealthThreshold = 0.25f;

    public event Action OnUnlock = () => { };   
}
