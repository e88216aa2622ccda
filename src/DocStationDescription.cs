/*
 * Serialized settings for the dock station ability: talent parameter tags, base cooldown,
 * lifetime, range, speed and damage, and the spawner and station prefabs. Its unlock flag is not
 * serialized.
 */
using System;
using UnityEngine;

public class DocStationDescription : AbilityDescription
{
    public TalentParameterTag CooldownParam;

    public float Cooldown = 10;

    public TalentParameterTag DamageParam;

    public TalentParameterTag SpeedParam;

    public TalentParameterTag SizeParam;

    public TalentParameterTag TimeParam;

    [Header("DocStation")]
    public float Lifetime = 60;

    public float Range = 7;

    public float SpeedEfficiency = 0.3f;

    public float DamageEfficiency = 0.3f;

    [Header("Ability")]
    public Animator DocStationSpawner;

    public DocStation DocStationPrefab;

    [NonSerialized]
    private bool Unlock;

    public override bool IsUnlocked
    {
        get
        {
            return Unlock;
        }

        set
        {
            Unlock = value;

            // Raised on every assignment of true, including repeats.
            if(value)
            {
                OnUnlock();
            }
        }
    }

    public event Action OnUnlock = () => { };
}
