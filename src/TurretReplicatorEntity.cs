/*
 * Manages every built turret replicator. Inject stores the description and computes parameters,
 * and talent containers are applied once unlock fires. OnBuildCompleted configures each new turret
 * with the projectile, this entity as parameter provider and the current settings. Tick lets
 * turrets near the spider attack targets from GetNextTarget. A boss despawning clears every
 * turret's target.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class TurretReplicatorEntity : ReplicatorEntity, IDependenceOnSpider, IParamsProvider, IDependenceOnBoss, IDependenceOnFoe
{
	private readonly List<TurretReplicator> Turrets = new List<TurretReplicator>();
	
	private TurretReplicatorDescription Description;
	private TalentInjector Injector;
	private SpiderEntity Spider;
	private FoeEntity FoeEntity;
	private BossEntity Boss;
	private float CostModifier;
	private float AttackCooldown;
	private int MaxReplicatorModifier;
	
	/// <summary>
	/// Squared so it compares with sqrMagnitude without a square root: 30 becomes 900.
	/// </summary>
	private float SqrSleepDistance => Description.SleepDistance * Description.SleepDistance;

	public override float ReduceCostModifier => CostModifier;

	/// <summary>
	/// Base limit plus the quantity talent, truncated to an int in OnParametersChanged.
	/// </summary>
	public override int ReplicatorLimit => Description.MaxReplicatorCount + MaxReplicatorModifier;

	[Inject]
	private void Inject(TurretReplicatorDescription description, TalentInjector injector)
	{
		AbilityDescription = description;
		ReplicatorDescription = description;
		Description = description;
		Injector = injector;
		Description.OnUnlock += Unlock;
		OnParametersChanged();
	}

	~TurretReplicatorEntity()
	{
		if (Boss != null) Boss.OnBossSpawnedStateChange -= BossStateChange;
	}

	public void Unlock()
	{
		// Removes itself, so the containers are applied only once.
		Description.OnUnlock -= Unlock;
		Injector.ImplementContainers(this);
	}

	public override void Tick()
	{
		for (int i = 0; i < Turrets.Count; i++)
		{
			if ((Turrets[i].Position - Spider.Position).sqrMagnitude < SqrSleepDistance)
				Turrets[i].TryAttack(GetNextTarget);
		}
	}

	private ITransform GetNextTarget(Vector2 position)
	{
		// Regular enemies take precedence, chosen as the nearest by the priority list. Only
		// without them is a boss targeted.
		if (FoeEntity.HasEnemy)
			return FoeEntity.GetNearest(position, Description.Priority);

		if (Boss. IsSpawned)
		{
			var points = Boss.DamagablePoints;
			// A random damageable point is picked; a boss with no points yields null.
			if (points.Length > 0)
				return points[Random.Range(0, points.Length)];
		}

		return null;
	}

	protected override void OnBuildCompleted(GameObject replicator)
	{
		var turret = replicator.GetComponent<TurretReplicator>();
		turret.SetDescription(Description.Projectile, this, Description.Shot);
		turret.SetParams(Description.BulletsInRow, AttackCooldown, Description.AttackDelayInRow);
		Turrets.Add(turret);
	}

	protected override void OnParametersChanged()
	{
		MaxReplicatorModifier = (int)AccumulateParameter(Description.QuantityParam);
		// Starting from 1 leaves costs unchanged when no cost talent applies.
		CostModifier = ApplyParameter(Description.CostParam, 1f);
		AttackCooldown = ApplyParameter(Description.CooldownParam, Description.AttackCooldown);

		// Built turrets pick up the new cooldown; bullets per burst and delay come straight from
		// the description.
		for (int i = 0; i < Turrets.Count; i++)
			Turrets[i].SetParams(Description.BulletsInRow, AttackCooldown, Description.AttackDelayInRow);
	}

	private void BossStateChange(bool state)
	{
		// Only a despawn (false) clears the turrets' targets.
		if (!state)
		{
			for (int i = 0; i < Turrets.Count; i++)
				Turrets[i].CleanUpTarget();
		}
	}

	void IDependenceOnSpider.SetSpider(SpiderEntity spider)
	{
		Spider = spider;
	}

	void IDependenceOnBoss.SetBoss(BossEntity boss)
	{
		Boss = boss;
		// The finalizer removes this subscription.
		Boss.OnBossSpawnedStateChange += BossStateChange;
	}

	void IDependenceOnFoe.SetFoe(FoeEntity foe)
	{
		FoeEntity = foe;
	}

	float IParamsProvider.AccumulateParameter(TalentParameterTag parameter)
	{
		return AccumulateParameter(parameter);
	}

	float IParamsProvider.ApplyParameter(TalentParameterTag parameter, float value)
	{
		return ApplyParameter(parameter, value);
	}

	bool IParamsProvider.HasParameter(TalentParameterTag parameter)
	{
		return HasParameter(parameter);
	}

	public virtual float GetDamage(Vector2 damageSpread, TalentParameterTag tag)
	{
		// Picks a base value in the spread, for example 5.3 from (4, 6), then applies the talent
		// tag to it.
		var randomValue = Random.Range(damageSpread.x, damageSpread.y);
		return ApplyParameter(tag, randomValue);
	}
}
