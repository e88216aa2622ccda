/*
 * Turret settings for a charged shot: a power range and charge time.
 */
using UnityEngine;

public class RailgunDescription : TurretDescription
{
    [Header("Unique")]
    public Vector2 ChargePowerRange = new Vector2(1, 10);
    [Range(0.01f, 10f)]
    public float ChargeTime = 1;
}
