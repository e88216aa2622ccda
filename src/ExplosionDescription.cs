/*
 * Balance asset that spawns an explosion at a point. SetModifiers runs before Show because Show
 * reads the stored description and radius.
 */
using Balance;
using UnityEngine;

public class ExplosionDescription : BalanceObject
{
    public Explosion Prefab;
    public float Radius = 3;
    public Vector2 Damage;
    public float Lifetime = 1;
    public float LifetimeDamageZone = 1;
    public Vector2 Gravity;
    public LayerMask Layer;

    public void Show(Vector2 attackPoint, float damage, float radius, float gravityPower = 0)
    {
        var explosion = Object.Instantiate(Prefab);
        explosion.transform.position = attackPoint;
        explosion.SetModifiers(this, damage, radius);
        explosion.Show();
    }
}
