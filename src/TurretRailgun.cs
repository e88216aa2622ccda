/*
 * Charge-and-release railgun. Pressing attack while ready fires the charge trigger, and each tick
 * while held raises ChargePower toward MaxPower. Releasing fires once with that power if charging
 * had started, then resets. Damage is interpolated between the spread bounds by ChargePower, and
 * talents raise MaxPower and scale ChargeTime.
 */
using UnityEngine;

public class TurretRailgun : ITurret
{
    private const string RailgunChargingKey = "OnChargeStart";

    /// <summary>
    /// Animator float parameter name set in the inspector, separate from the fixed trigger name
    /// above.
    /// </summary>
    [SerializeField] private string ChargingKey;

    [Header("Params")]
    [SerializeField] private TalentParameterTag ChargingSpeedParam;
    [SerializeField] private TalentParameterTag MaxPowerParam;

    private RailgunDescription TurretDescription;

    private float ChargePower;
    private float MaxPower;
    private float ChargeTime;

    private bool IsPrepareStarted;

    public override void Init(TurretDescription description)
    {
        TurretDescription = description as RailgunDescription;
        MaxPower = TurretDescription.ChargePowerRange.y;
        ChargeTime = TurretDescription.ChargeTime;

        base.Init(description);
        // Runs after base.Init so that the starting charge is set and the trigger is cleared on a
        // fully initialised turret.
        CleanUp();
    }

    public override void CleanUp()
    {
        base.CleanUp();

        ChargePower = TurretDescription.ChargePowerRange.x;
        Animator.ResetTrigger(RailgunChargingKey);
        IsPrepareStarted = false;
    }

    public override void ForceCleanUp()
    {
        // A forced cleanup releases as the player would, so a started charge still fires if the
        // turret is ready.
        ShootFinish();
    }

    public override void ShootStart()
    {
        base.ShootStart();
        if (CanAttack)
            StartPrediction();
    }

    public override void ShootFinish()
    {
        base.ShootFinish();

        // Fires only if charging began, from ShootStart or a tick, and CleanUp then resets the
        // charge whether or not it fired.
        if (CanAttack && IsPrepareStarted)
            DoAttack();

        CleanUp();
    }

    public override float GetDamage(Vector2 damageSpread, TalentParameterTag tag)
    {
        // ChargePower is the lerp factor, and Lerp clamps it to 0..1, so charge above 1 adds no
        // damage; a spread of (10, 30) at 0.5 gives 20.
        float damage = Mathf.Lerp(damageSpread.x, damageSpread.y, ChargePower);
        return ApplyParameter(tag, damage);
    }

    protected override void TickInternal()
    {
        if (CanAttack && IsAttacking)
        {
            // Charge rises by deltaTime/ChargeTime per frame, so going from 0 to 1 takes
            // ChargeTime seconds. The clamp holds it between the range's low bound and MaxPower.
            float data = ChargePower + Time.deltaTime / ChargeTime;
            ChargePower = Mathf.Clamp(data, TurretDescription.ChargePowerRange.x, MaxPower);
            Animator.SetFloat(ChargingKey, ChargePower);
            if (!IsPrepareStarted)
                StartPrediction();
        }
    }

    protected override void OnParametersChanged()
    {
        // MaxPower adds the summed talent values to the description's upper bound.
        MaxPower = TurretDescription.ChargePowerRange.y + AccumulateParameter(MaxPowerParam);
        ChargeTime = ApplyParameter(ChargingSpeedParam, TurretDescription.ChargeTime);
    }

    private void StartPrediction()
    {
        IsPrepareStarted = true;
        Animator.SetTrigger(RailgunChargingKey);
    }
    private void DoAttack()
    {
        // Passes both the charge and MaxPower to the attack action.
        Description.AttackAction.Handle(this, this, ChargePower, MaxPower);
        LastAttackTime = Time.timeSinceLevelLoad;
        FireShowing();
    }
}
