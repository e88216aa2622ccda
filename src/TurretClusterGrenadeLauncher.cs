/*
 * Cluster grenade launcher: once its cooldown has passed while attack is held, it fires a burst of
 * ProjectileInRow gravity-affected grenades spaced by a fixed delay. Cooldown and burst size start
 * from the description and are recomputed from talents in OnParametersChanged. While a burst runs,
 * IsAttackStarted makes CanSwitch false so the entity will not switch away. As on the bomber, the
 * ballistic aim preview appears only after the trajectory talent is gained.
 */
using System.Threading.Tasks;
using UnityEngine;

public class TurretClusterGrenadeLauncher : ITurret
{
    private const float GravityPower = 1;

    [SerializeField] private BalisticTrajectoryPainter TrajectoryPainter;

    [Header("Params")]
    [SerializeField] private TalentParameterTag RotateSpeedParam;
    [SerializeField] private TalentParameterTag CooldownParam;
    [SerializeField] private TalentParameterTag QuantityParam;
    [SerializeField] private TalentParameterTag TrajectoryParam;

    private ClusterGrenadeLauncherDescription CGLDescription;

    private float Cooldown;
    private float ProjectileInRow;
    private int ProjectileInRowDelay;

    private bool ShowAim;
    private bool IsAttackStarted;

    /// <summary>
    /// Ready once the current time passes the last shot time plus Cooldown; a last shot at 10 s
    /// with Cooldown 3 allows firing after 13 s.
    /// </summary>
    protected override bool CanAttack => Time.timeSinceLevelLoad - (LastAttackTime + Cooldown) > 0;
    public override float MovingSpeed => ApplyParameter(RotateSpeedParam, Description.MovingSpeed);
    public override bool CanSwitch => !IsAttackStarted;

    public override void Init(TurretDescription description)
    {
        CGLDescription = description as ClusterGrenadeLauncherDescription;
        TrajectoryPainter.Init(this, CGLDescription.DotsCount, CGLDescription.DotsInterval, CGLDescription.PaintOffset);
       
        Cooldown = description.AttackCooldown;
        ProjectileInRow = CGLDescription.ProjectileInRow;
        // Task.Delay takes milliseconds, so a delay of 0.15 s becomes 150; the cast drops any
        // fraction of a millisecond.
        ProjectileInRowDelay = (int)(CGLDescription.ProjectileInRowDelay * 1000);

        base.Init(description);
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

    protected override void OnParametersChanged()
    {
        if (!ShowAim && HasParameter(TrajectoryParam))
        {
            ShowAim = true;
            TrajectoryPainter.Show();
        }

        // Cooldown is rebuilt from the description value each time, so talent changes are not
        // applied on top of earlier results.
        Cooldown = ApplyParameter(CooldownParam, Description.AttackCooldown);
        // Burst size is the base count plus the summed quantity talents; a base of 3 with +2 gives
        // 5 grenades.
        ProjectileInRow = CGLDescription.ProjectileInRow + AccumulateParameter(QuantityParam);
    }

    protected override void TickInternal()
    {
        if (IsAttacking && CanAttack)
        {
            DoAttack();
            UpdateProjectileTrajectory();
        }
    }

    protected override void OnTurretShow()
    {
        if (!ShowAim)
            return;
        TrajectoryPainter.Show();
    }
    protected override void OnTurretHide()
    {
        if (!ShowAim)
            return;
        TrajectoryPainter.Hide();
    }

    private void UpdateProjectileTrajectory()
    {
        if (!ShowAim)
            return;

        TrajectoryPainter.Repaint(AttackDirection, GravityPower);
    }

    /// <summary>
    /// As async void, TickInternal does not wait for the burst, which continues across frames.
    /// LastAttackTime is stamped per grenade, so the cooldown counts from the most recent grenade
    /// of the burst.
    /// </summary>
    private async void DoAttack()
    {
        IsAttackStarted = true;
        for (int i = 0; i < ProjectileInRow; i++)
        {
            Description.AttackAction.Handle(this, this, GravityPower);
            LastAttackTime = Time.timeSinceLevelLoad;
            FireShowing();
            await Task.Delay(ProjectileInRowDelay);
        }
        // The flag clears only after the delay that follows the final grenade, so switching stays
        // blocked for one extra delay.
        IsAttackStarted = false;
    }

    protected override void CheckPlayReload()
    {
        if (!CanAttack && Description.ReloadSound.Clip && !IsReloading)
        {
            // The reload sound starts early by its clip length so it ends as the cooldown does:
            // with ready time 13 s and a 1 s clip it plays from 12 s. IsReloading keeps it to one
            // play per cooldown and is cleared once firing is possible again.
            if (Time.timeSinceLevelLoad - (LastAttackTime + Cooldown - Description.ReloadSound.Clip.length) > 0)
            {
                IsReloading = true;
                AdvancedAudioManager.Play(Description.ReloadSound);
            }
        }
        else if (IsReloading && CanAttack)
            IsReloading = false;
    }
}
