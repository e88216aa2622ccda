/*
 * Settings for the seismic generator ability: talent parameter tags, the spawner and generator
 * prefabs, the wave effect, and base values for the cooldown, generator lifetime, range, wave
 * interval and damage.
 */
using System;
using UnityEngine;

public class SeismicGeneratorDescription : AbilityDescription
{
    public TalentParameterTag CooldownParam;
    public TalentParameterTag DamageParam;
    public TalentParameterTag RangeParam;
    public TalentParameterTag TimeParam;
    public TalentParameterTag WaveCooldownParam;

    [Header("Ability")]
    public Animator SeismicGeneratorSpawner;
    public SeismicGenerator SeismicGeneratorPrefab;

    [Header("SeismicGenerator")]
    public ParticleSystem Wave;

    public float Cooldown = 10;
    public int MaxCount = 1;

    public float Lifetime = 60;
    public float Range = 7;
    public float WaveCooldown = 7;
    public float Damage = 0.3f;

    /// <summary>
    /// Not serialized, so the unlock state is not stored with the asset.
    /// </summary>
    [NonSerialized]
    private bool Unlock;
    public override bool IsUnlocked
    {
        get
        {
            return Unlock;
        }
        // Only assigning true raises OnUnlock, and every true assignment raises it again. The
        // ability's handler unsubscribes itself to ignore repeats.
        set
        {
            Unlock = value;

            if (value)
            {
                OnUnlock();
            }
        }
    }

    public event Action OnUnlock = () => { };
}
