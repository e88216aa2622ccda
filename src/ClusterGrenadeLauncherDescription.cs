/*
 * Turret settings for firing projectiles in a row with a delay, plus trajectory preview dot
 * settings.
 */
using UnityEngine;

public class ClusterGrenadeLauncherDescription : TurretDescription
{
    [Header("Unique")]
    public int ProjectileInRow = 3;
    public float ProjectileInRowDelay = 0.15f;

    [Header("Balistic Trajectory Painter")]
    public int DotsCount = 20;
    public float DotsInterval = 0.05f;
    public float PaintOffset = 0.1f;
}
