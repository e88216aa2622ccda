/*
 * Bomber turret that fires one projectile per tick while attack is held and CanAttack allows it,
 * with gravity fixed at 1. Aiming through either UpdatePosition overload, and each shot, repaint a
 * ballistic trajectory preview. The preview appears only after a talent carrying TrajectoryParam
 * has switched ShowAim on. From then on, showing and hiding the turret also shows and hides the
 * painter.
 */
using UnityEngine;

public class TurretBomber : ITurret
{
    private const float GravityPower = 1;

    [SerializeField] private BalisticTrajectoryPainter TrajectoryPainter;

    [Header("Params")]
    [SerializeField] private TalentParameterTag RotateSpeedParam;
    [SerializeField] private TalentParameterTag TrajectoryParam;

    private BomberDescription BomberDescription;

    private bool ShowAim;

    public override float MovingSpeed => ApplyParameter(RotateSpeedParam, Description.MovingSpeed);

    public override void Init(TurretDescription description)
    {
        // The description must be a BomberDescription, because the cast's result is dereferenced
        // on the next line; the painter is set up before base.Init runs.
        BomberDescription = description as BomberDescription;
        TrajectoryPainter.Init(this, BomberDescription.DotsCount, BomberDescription.DotsInterval, BomberDescription.PaintOffset);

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

    protected override void TickInternal()
    {
        if (IsAttacking && CanAttack)
        {
            DoAttack();
            UpdateProjectileTrajectory();
        }
    }

    protected override void OnParametersChanged()
    {
        // ShowAim latches: once the trajectory talent is present it stays true, and this is the
        // only place the painter is shown outside OnTurretShow.
        if (!ShowAim && HasParameter(TrajectoryParam))
        {
            ShowAim = true;
            TrajectoryPainter.Show();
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

        // Repaints with the current AttackDirection and the same gravity value the shot uses, so
        // the preview matches the thrown projectile.
        TrajectoryPainter.Repaint(AttackDirection, GravityPower);
    }

    private void DoAttack()
    {
        Description.AttackAction.Handle(this, this, GravityPower);
        // Recording the shot time in LastAttackTime marks when this shot was fired.
        LastAttackTime = Time.timeSinceLevelLoad;
        FireShowing();
    }
}
