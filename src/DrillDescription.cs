/*
 * Serialized drill ability settings: talent tags for damage, luck, range, ray angles and speed. It
 * also holds base block damage, drilling rate, ray length, drill radius, raycast layers and
 * sounds.
 */
using UnityEngine;

public class DrillDescription : AbilityDescription
{
    public TalentParameterTag DamageParam;

    public TalentParameterTag LuckParam;

    public TalentParameterTag SpaceLuckParam;

    public TalentParameterTag SizeParam;

    public TalentParameterTag RayAngle1Param;

    public TalentParameterTag RayAngle2Param;

    public TalentParameterTag RayAngle3Param;

    public TalentParameterTag SpeedParam;

    [Space]
    public int TakingBlockHealth;

    public float MaximalAngleForDrilling;

    /// <summary>
    /// Drilling hits per second.
    /// </summary>
    public float DrillingTickRate = 3;

    public float RayDistanceBase = 5;

    public float DrillRadius = 0.2f;

    public LayerMask RayLayerMask;

    [Header("Sounds")]
    public AudioClipContext DrillGunSound;

    public AudioClipContext DrillGunDrillingBlockSound;
}
