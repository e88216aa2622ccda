/*
 * Shared turret settings: aiming radius and angle, movement tuning, cooldown, UI, sounds and
 * attack input action.
 */
using UnityEngine;

public class TurretDescription : AbilityDescription
{
    [Space]
    public GameObject Prefab;
    [Header("Common")]
    public float Radius = 2.5f;
    public float MovingAngle = 90;
    [Range(1, 100)]
    public float MovingSpeed = 1;
    [Range(1, 100)]
    public float MovingAccelerationSpeed = 1;
    [Range(1, 100)]
    public float MovingDecelerationSpeed = 1;
    public float AttackCooldown = 0.1f;

    [Header("UI")]
    public LocalizedString Name;
    public Sprite Icon;

    [Header("Sounds")]
    public AudioClipContext AttackSound;
    public AudioClipContext ReloadSound;

    [Header("Attack Action")]
    public ITurretInputAction AttackAction;

    /// <summary>
    /// Instantiates the prefab under the turret point, takes its ITurret component and initializes
    /// it with this description; subclasses can override this.
    /// </summary>
    public virtual ITurret Create(TurretPoint turretPoint)
    {
        var turret = Instantiate(Prefab, turretPoint.transform).GetComponent<ITurret>();
        turret.Init(this);
        return turret;
    }
}
