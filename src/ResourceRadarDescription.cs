/*
 * Holds the radar's base cooldown, range and wave lifetime, the wave prefab, and the talent tags
 * that modify these values; setting IsUnlocked to true raises OnUnlock.
 */
using UnityEngine;
using System;

public class ResourceRadarDescription : AbilityDescription 
{
    public event Action OnUnlock = () => { };

    public TalentParameterTag CooldownParam;
    public TalentParameterTag RangeParam;
    public TalentParameterTag TimeParam;
    public TalentParameterTag SpaceLuckParam;

    [Header("Ability")]
    public GameObject Wave;
    public float Cooldown = 10f;
    public float Range = 5f;
    public float Lifetime = 1f;

    /// <summary>
    /// The unlock flag is not serialized with the asset.
    /// </summary>
    [NonSerialized]
    private bool Unlock;

    public override bool IsUnlocked
    {
        get => Unlock;
        set
        {
            Unlock = value;
            // OnUnlock fires on every set to true, even when already unlocked.
            if (value) OnUnlock();
        }
    }
}
