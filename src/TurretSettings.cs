using System.Collections.Generic;

/// <summary>
/// The turrets the player can own, the one given at the start, and the turret sounds.
/// </summary>
public class TurretSettings : Balance.BalanceObject
{
    public TurretDescription StartingTurret;
    public List<TurretDescription> Turrets = new List<TurretDescription>();

    public AudioClipContext TurretSwitchSound;
    public AudioClipContext TurretMovingSound;
    /// <summary>
    /// Seconds the moving sound plays at least before aiming may stop it.
    /// </summary>
    public float TurretMovingSoundMinTime = 0.3f;
}
