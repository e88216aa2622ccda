/*
 * Balance asset that spawns and launches projectiles, either with fixed damage or with values
 * scaled by a parameter provider's talent entries. Both launches create the prefab aimed along the
 * unspread direction, apply modifiers, add a random spread and call StartFly, which turns the
 * projectile to its final velocity. The projectile calls GetLifetime back when its countdown
 * starts.
 */
using Balance;
using UnityEngine;

public class ProjectileDescription : BalanceObject
{
    public Projectile Prefab;

    [Header("Explosive")]
    public bool CanDetonate;
    
    public Vector2 Speed;

    public float Spreading = 5;
    
    public Vector2 Damage;

    [Header("Params")]
    public bool UseParams;
    
    public float Lifetime = 3;
    public bool UseLifetimeRange;
    public Vector2 LifetimeRange;
    public int Penetration = 1;

    public Vector2 Gravity = new Vector2(3f, 10);

    public TeamTag Team;

    public LayerMask Layer;
    
    public TalentParameterTag DamageParam;
    public TalentParameterTag SpeedParam;
    public TalentParameterTag PenetrationParam;
    public TalentParameterTag SizeParam;
    public TalentParameterTag ReduceSpreadParam;
    public TalentParameterTag LifetimeParam;

    public Projectile Launch(Vector2 attackPoint, Vector2 attackDirection, float damage)
    {
        var projectile = CreateProjectile(attackPoint, attackDirection);
        projectile.SetModifiers(this, damage, Penetration);
    
        if (Spreading > 0)
        {
            // Random.value in [0, 1] maps to an offset in [-Spreading, Spreading]; Spreading 5 and
            // 0.25 give -2.5.
            var spread = UnityEngine.Random.value * Spreading * 2 - Spreading;
            attackDirection = VectorExt.Rotate(attackDirection, spread);
        }

        projectile.StartFly(attackDirection, UnityEngine.Random.Range(Speed.x, Speed.y));
        return projectile;
    }
    
    public Projectile Launch(Vector2 attackPoint, Vector2 attackDirection, IParamsProvider paramsProvider, float gravityPower = 0)
    {
        var projectile = CreateProjectile(attackPoint, attackDirection);
        
        var damage = paramsProvider.GetDamage(Damage, DamageParam);
        // The accumulated value is truncated: base 1 plus 1.7 gives 2.
        var penetration = Penetration + (int)paramsProvider.AccumulateParameter(PenetrationParam);
        // Size starts at 1, so a 0.5 entry gives a scale factor of 1.5.
        var size = paramsProvider.ApplyParameter(SizeParam, 1f);
        projectile.SetModifiers(this, damage, penetration, gravityPower, size);
        
        if (Spreading > 0)
        {
            // A negative entry narrows the spread: 5 with -0.4 gives 3.
            var spreadParam = paramsProvider.ApplyParameter(ReduceSpreadParam, Spreading);
            var spread = UnityEngine.Random.value * spreadParam * 2 - spreadParam;
            attackDirection = VectorExt.Rotate(attackDirection, spread);
        }

        var speed = paramsProvider.ApplyParameter(SpeedParam, UnityEngine.Random.Range(Speed.x, Speed.y));

        projectile.StartFly(attackDirection, speed);
        return projectile;
    }
    
    public float GetLifetime(IParamsProvider paramsProvider)
    {
        // Uses the fixed Lifetime unless the range is enabled. Without a provider, the value is
        // returned unscaled.
        var lifetime = UseLifetimeRange ? UnityEngine.Random.Range(LifetimeRange.x, LifetimeRange.y) : Lifetime;
        if (paramsProvider != null)
        {
            return paramsProvider.ApplyParameter(LifetimeParam, lifetime);
        }

        return lifetime;
    }

    private Projectile CreateProjectile(Vector2 attackPoint, Vector2 attackDirection)
    {
        var projectile = UnityEngine.Object.Instantiate(Prefab);
        projectile.transform.position = attackPoint;
        projectile.transform.right = attackDirection;
        
        return projectile;
    }
}
