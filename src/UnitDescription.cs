using UnityEngine;

/// <summary>
/// Balance data shared by the hero and the enemies: the unit prefab, its health, movement and hit
/// sound.
/// </summary>
public class UnitDescription : Balance.BalanceObject
{
    public UnitView UnitPrefab;

    [Header("Health")]
    public float Health = 100;
    public bool IsInstantKillable;

    [Header("Moving")]
    public float MovementSpeed = 1;
    /// <summary>
    /// With acceleration, speed follows StartMovingAcceleration while moving and
    /// EndMovingAcceleration, read backwards, after input stops.
    /// </summary>
    public bool IsUsedAcceleration;
    public AnimationCurve StartMovingAcceleration;
    public AnimationCurve EndMovingAcceleration;

    [Header("Sounds")]
    public AudioClipContext HitSound;
}
