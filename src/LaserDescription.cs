/*
 * Balance asset for a laser beam. Show spawns the prefab at the attack point, passes damage, width
 * and the instant-kill flag, and casts at once, so the whole effect happens in one call.
 */
using Balance;
using UnityEngine;

public class LaserDescription : BalanceObject
{
    public Laser Prefab;
    
    public int Penetration = 1;
    public float Width = 3;
    public float Distance = 15;
    
    public Vector2 Damage;
    
    public float BlinkLifetime = 0.05f;
    public float BlinkDelay = 0.05f;
    public float Lifetime = 1;
    public LayerMask Layer;

    public void Show(Vector2 attackPoint, Vector2 direction, float damage, float width, int penetration, bool instantKillChance)
    {
        var laser = Object.Instantiate(Prefab);
        laser.transform.position = attackPoint;
        laser.SetModifiers(this, damage, width, instantKillChance);
        laser.Cast(direction, penetration);
    }
}
