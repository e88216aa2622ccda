/*
 * Bomber turret settings plus dot count, spacing and offset for the trajectory preview.
 */
using UnityEngine;

public class BomberDescription : TurretDescription
{
    [Header("Balistic Trajectory Painter")]
    public int DotsCount = 20;
    public float DotsInterval = 0.05f;
    public float PaintOffset = 0.1f;
}
