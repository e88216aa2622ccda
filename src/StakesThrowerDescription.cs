/*
 * Turret settings for a shot charged over ChargeTime across a power range, plus trajectory dots
 * and a tracer unpin time.
 */
using UnityEngine;

public class StakesThrowerDescription : TurretDescription
{
    [Header("Unique")]
    public Vector2 ChargePowerRange = new Vector2(1, 10);
    [Range(0.01f, 10f)]
    public float ChargeTime = 1;

    [Header("Balistic Trajectory Painter")]
    public int DotsCount = 20;
    public float DotsInterval = 0.05f;
    public float PaintOffset = 0.1f;
    public float TracerUnpinTime = 0.2f;
}
