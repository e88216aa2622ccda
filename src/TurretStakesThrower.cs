/*
 * Charged stake thrower. While attack is held and CanAttack allows it, ChargePower grows each tick
 * toward MaxPower and the ballistic preview is repainted. Releasing fires once, resets the charge
 * and unpins the tracer. Higher charge means lower gravity and more damage. The sprite switches to
 * Unloaded on each shot and back to Loaded on the first tick where attacking is possible again,
 * and the preview follows the turret's show and hide without a talent gate.
 */
using UnityEngine;

public class TurretStakesThrower : ITurret
{
    [SerializeField] private BalisticTrajectoryPainter TrajectoryPainter;
    [SerializeField] private SpriteRenderer View;
    [SerializeField] private Sprite Loaded;
    [SerializeField] private Sprite Unloaded;

    [Header("Params")]
    [SerializeField] private TalentParameterTag DamageStackParam;
    [SerializeField] private TalentParameterTag MaxPowerParam;
    [SerializeField] private TalentParameterTag ChargingSpeedParam;
    [SerializeField] private TalentParameterTag TrajectoryParam;

    private StakesThrowerDescription TurretDescription;

    private float ChargePower;
    private float MaxPower;
    private float ChargeTime;

    private bool IsReloadInternal;

    /// <summary>
    /// Gravity falls as charge rises: charge 0.3 gives 0.7, and charge 1 or more gives 0.
    /// </summary>
    private float GravityPower => Mathf.Clamp01(1 - ChargePower);

    public override void Init(TurretDescription description)
    {
        TurretDescription = description as StakesThrowerDescription;
        TrajectoryPainter.Init(this, TurretDescription.DotsCount, TurretDescription.DotsInterval, TurretDescription.PaintOffset);

        MaxPower = TurretDescription.ChargePowerRange.y;
        ChargeTime = TurretDescription.ChargeTime;

        base.Init(description);
        CleanUp();
    }

    public override void UpdatePosition(float angle = 0)
    {
        base.UpdatePosition(angle);
        UpdateProjectileTrajectory();
    }

    public override void UpdatePosition(int direction)
    {
        base.UpdatePosition(direction);
        UpdateProjectileTrajectory();
    }

    public override void ShootFinish()
    {
        base.ShootFinish();

        // Any release while ready fires, even with no charge built, and then resets the charge.
        if (CanAttack)
        {
            DoAttack();
            CleanUp();
            TrajectoryPainter.UnpinForTime(TurretDescription.TracerUnpinTime);
        }
    }

    /// <summary>
    /// A forced cleanup drops the charge without firing.
    /// </summary>
    public override void ForceCleanUp() => CleanUp();

    public override void CleanUp()
    {
        base.CleanUp();
        ChargePower = TurretDescription.ChargePowerRange.x;
    }

    public override float GetDamage(Vector2 damageSpread, TalentParameterTag tag)
    {
        // Charge is the lerp factor, clamped by Lerp to 0..1; a spread of (5, 15) at 0.4 gives 9.
        float damage = Mathf.Lerp(damageSpread.x, damageSpread.y, ChargePower);
        return ApplyParameter(tag, damage);
    }

    protected override void TickInternal()
    {
        if (CanAttack)
        {
            // IsReloadInternal records that a shot was fired, so the Loaded sprite is restored
            // once, on the first ready tick.
            if (IsReloadInternal)
            {
                IsReloadInternal = false;
                View.sprite = Loaded;
            }
            if (IsAttacking)
            {
                // Charge grows by deltaTime/ChargeTime per frame, so 0 to 1 takes ChargeTime
                // seconds, clamped to the low bound and MaxPower.
                float data = ChargePower + Time.deltaTime / ChargeTime;
                ChargePower = Mathf.Clamp(data, TurretDescription.ChargePowerRange.x, MaxPower);

                UpdateProjectileTrajectory();
            }
        }
    }

    protected override void OnTurretShow()
    {
        TrajectoryPainter.Show();
    }

    protected override void OnTurretHide()
    {
        TrajectoryPainter.Hide();
    }

    protected override void OnParametersChanged()
    {
        MaxPower = TurretDescription.ChargePowerRange.y + AccumulateParameter(MaxPowerParam);
        ChargeTime = ApplyParameter(ChargingSpeedParam, TurretDescription.ChargeTime);
    }

    private void UpdateProjectileTrajectory()
    {
        TrajectoryPainter.Repaint(AttackDirection, GravityPower);
    }

    private void DoAttack()
    {
        // GravityPower is read here with the final charge, before ShootFinish calls CleanUp to
        // reset it.
        View.sprite = Unloaded;
        IsReloadInternal = true;
        Description.AttackAction.Handle(this, this, GravityPower);
        LastAttackTime = Time.timeSinceLevelLoad;
        FireShowing();
    }
}
