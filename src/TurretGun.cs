/*
 * Basic gun turret: while attack is held and Cooldown has elapsed since LastAttackTime, it fires
 * one shot per tick. Cooldown starts from the description and is recomputed from the cooldown
 * talent. The reload sound is timed to end as the cooldown does.
 */
using UnityEngine;

public class TurretGun : ITurret
{
    [Header("Params")]
    [SerializeField] private TalentParameterTag CooldownParam;
    [SerializeField] private TalentParameterTag MovingSpeedParam;

    private float Cooldown;

    protected override bool CanAttack => Time.timeSinceLevelLoad - (LastAttackTime + Cooldown) > 0;
    public override float MovingSpeed => ApplyParameter(MovingSpeedParam, Description.MovingSpeed);

    public override void Init(TurretDescription description)
    {
        base.Init(description);
        // Cooldown is read after base.Init, from the Description the base has stored.
        Cooldown = Description.AttackCooldown;
    }

    protected override void TickInternal()
    {
        if (IsAttacking && CanAttack)
        {
            Description.AttackAction.Handle(this, this);
            LastAttackTime = Time.timeSinceLevelLoad;
            FireShowing();
        }
    }

    protected override void CheckPlayReload()
    {
        if (!CanAttack && Description.ReloadSound.Clip && !IsReloading)
        {
            // Starts the clip its own length before the turret is ready: a cooldown ending at 5 s
            // with a 0.8 s clip plays from 4.2 s.
            if (Time.timeSinceLevelLoad - (LastAttackTime + Cooldown - Description.ReloadSound.Clip.length) > 0)
            {
                IsReloading = true;
                AdvancedAudioManager.Play(Description.ReloadSound);
            }
        }
        else if (IsReloading && CanAttack)
            IsReloading = false;
    }

    protected override void OnParametersChanged()
    {
        // Recomputed from the description value each time, so talent changes are not applied on
        // top of earlier results.
        Cooldown = ApplyParameter(CooldownParam, Description.AttackCooldown);
    }
}
