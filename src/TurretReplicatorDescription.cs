/*
 * Asset settings for the turret replicator: talent tags for quantity, cost and cooldown, the
 * projectile, enemy priority, shot sound, burst size, in-burst delay, sleep distance and base
 * cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurretReplicatorDescription : ReplicatorDescription
{
	[Header("Parameters")]
	public TalentParameterTag QuantityParam;
	public TalentParameterTag CostParam;
	public TalentParameterTag CooldownParam;

	public ProjectileDescription Projectile;
	public List<EnemyDescription> Priority;
	public AudioClipContext Shot;
	[Header("Turret Replicator")]
	public int BulletsInRow = 5;
	public float AttackDelayInRow = 0.2f;
	/// <summary>
	/// Turrets only try to attack while within this distance of the spider.
	/// </summary>
	public float SleepDistance = 30f;
	public float AttackCooldown = 2f;
}
