/*
 * Fires bursts of projectiles from a turret. TryAttack acquires a target through a callback when
 * none is held and subscribes to its death. It then runs an async DoAttack burst. Each shot is
 * followed by a wait of AttackDelayInRow seconds. When a burst finishes, its time is stored, and
 * CanAttack waits for the cooldown. Target death or destruction sets a cancel flag that stops the
 * burst after its current wait.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

public class TurretReplicator : MonoBehaviour
{
	[SerializeField] private Transform ShootPoint;
	private ProjectileDescription Projectile;
	private IParamsProvider ParamProvider;
	private bool IsAttacking;
	private bool IsAttackCanceled;
	private int BulletsInRow;
	private float LastAttackTime;
	private float AttackCooldown;
	private float AttackDelayInRow;
	private AudioClipContext ShotSound;
	private IHealthReceiver AttackTargetHealth;
	private ITransform AttackTargetTransform;

	public Vector2 AttackPoint => ShootPoint.transform.position;
	public Vector2 Position => transform.position;

	/// <summary>
	/// If the last burst finished at 10 s with a 2 s cooldown, attacks are allowed only after 12 s.
	/// </summary>
	private bool CanAttack => !IsAttacking && Time.timeSinceLevelLoad - (LastAttackTime + AttackCooldown) > 0;

	private void OnDestroy()
	{
		if (IsAttacking)
		{
			IsAttackCanceled = true;
			FinishAttack();
		}
	}

	public void SetDescription(ProjectileDescription projectile, IParamsProvider paramProvider, AudioClipContext shot)
	{
		Projectile = projectile;
		ParamProvider = paramProvider;
		ShotSound = shot;
	}

	public void SetParams(int bulletsInRow, float attackCooldown, float attackDelayInRow)
	{
		BulletsInRow = bulletsInRow;
		AttackCooldown = attackCooldown;
		AttackDelayInRow = attackDelayInRow;
	}

	public void TryAttack(Func<Vector2, ITransform> findTargetCallback)
	{
		if (CanAttack)
		{
			if (AttackTargetTransform == null)
			{
				// The callback gets the turret's position. A null result means no attack this
				// time.
				AttackTargetTransform = findTargetCallback(Position);
				AttackTargetHealth = AttackTargetTransform as IHealthReceiver;
				if (AttackTargetHealth != null)
					AttackTargetHealth.Health.OnDeath += OnTargetDeath;
			}

			if (AttackTargetTransform != null)
				DoAttack();
		}
	}

	private void OnTargetDeath(HealthChangeContext a)
	{
		if (AttackTargetHealth != null)
		{
			AttackTargetHealth.Health.OnDeath -= OnTargetDeath;
			AttackTargetHealth = null;
		}

		AttackTargetTransform = null;

		// A cancelled burst restarts the cooldown now; its loop exits after its current delay.
		if (IsAttacking)
		{
			IsAttackCanceled = true;
			FinishAttack();
		}
	}

	private async void DoAttack()
	{
		IsAttacking = true;
		int bulletsLefts = BulletsInRow;
		// Converts seconds to milliseconds: 0.2 becomes 200.
		int delay = (int)(AttackDelayInRow * 1000);
		// With BulletsInRow 5 this fires five shots. The do-while fires at least once, even for 0.
		do
		{
			AdvancedAudioManager.Play(ShotSound, new(AttackPoint, true));
			// Aims at the target's position at the moment of each shot.
			Projectile.Launch(AttackPoint, AttackTargetTransform.Position - AttackPoint, ParamProvider);
			await Task.Delay(delay);
		} while (--bulletsLefts > 0 && !IsAttackCanceled);

		// Clears the flag so the next burst is not stopped immediately.
		IsAttackCanceled = false;

		FinishAttack();
	}

	private void FinishAttack()
	{
		LastAttackTime = Time.timeSinceLevelLoad;
		IsAttacking = false;
	}

	public void CleanUpTarget()
	{
		// Drops the target and restarts the cooldown even when no burst is running.
		OnTargetDeath(null);
		LastAttackTime = Time.timeSinceLevelLoad;
	}
}
