/*
 * Enemy unit settings: AI behaviour, default point tag, budget cost, per-tier damage, cooldown and
 * size tag.
 */
using UnityEngine;

public class EnemyDescription : UnitDescription {
    public AiBehaviour AiBehaviour;
    public PointTag DefaultPoint;
    public float BudgetValue = 1;
    public float[] Damage;
    public float CooldownSeconds;
    public bool IsDeatroyAdterParentDeath;
    public MobSizeTag Tag;
}
