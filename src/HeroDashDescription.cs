/*
 * Asset data for the hero dash: talent tags, UI prefab, base cooldown, duration and speed
 * multiplier.
 */
using System;
using UnityEngine;

public class HeroDashDescription : AbilityDescription
{
    public TalentParameterTag SpeedParam;
    public TalentParameterTag CooldownParam;
    public TalentParameterTag DamageParam;
    public TalentParameterTag TimeParam;

    [Space]
    public HeroDashUI PrefabUI;
    
    [NonSerialized]
    private bool Unlock = false;
    /// <summary>
    /// Setting true raises OnUnlock on each assignment; the backing flag is not serialized.
    /// </summary>
    public override bool IsUnlocked { get => Unlock; set { Unlock = value; if (value) { OnUnlock(); } } }

    [Header("Ability")]
    public float Cooldown = 10f;
    public float Time = 5;
    public float SpeedModifier = 2f;

    public event Action OnUnlock = delegate {  };
}
