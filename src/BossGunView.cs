/*
 * Throws acid projectiles at the spider during a boss phase and handles where they land.
 * StartPhase stores the phase and restarts ProjectileRoutine, which loops while IsInited: it reads
 * the launch point, waits, fires toward the spider, then waits again. StopPhase only clears the
 * flag, so the loop ends at its next check. When a projectile hits a wall, OnOnHit spawns an acid
 * area, registers this view as its trigger handler, damages the spider at most once if it is
 * within AcidZone, and destroys the projectile. Init must supply the spider and the callbacks
 * before StartPhase.
 */
using System;
using System.Collections;
using System.Linq;
using Physics;
using UnityEngine;

public class BossGunView : MonoBehaviour, ICollisionTriggerEnter, ICollisionTriggerExit
{
    [SerializeField] private Transform ProjectileStartPoint;
    [SerializeField] private Animator Animator;
    [SerializeField] private string PredictionKeyBool;
    [SerializeField] private LayerMask WallLayer;
    [SerializeField] private GameObject Aoe;

    private BossDescription.BossPhase CurrentPhase;
    private SpiderEntity Spider;
    private CollisionTriggerBase TriggeredAcid;
    private AudioClipContext ProjectileThrow;
    private AudioClipContext ProjectileWall;
    private LayerMask SpiderLayerMask;
    private Action<float> DamageCallback;
    
    private bool IsInited;
    private Coroutine ProjectileCoroutine;

    public void Init(SpiderEntity spider, LayerMask spiderLayerMask, Action<float> damageCallback, AudioClipContext projectileThrow, AudioClipContext projectileWall)
    {
        this.Spider = spider;
        this.SpiderLayerMask = spiderLayerMask;
        this.DamageCallback = damageCallback;
        this.ProjectileThrow = projectileThrow;
        this.ProjectileWall = projectileWall;
    }
    
    public void StartPhase(BossDescription.BossPhase phase)
    {
        CurrentPhase = phase;
        IsInited = true;
        // A running loop is stopped first, so only one firing loop exists per gun.
        if (ProjectileCoroutine != null)
        {
            StopCoroutine(ProjectileCoroutine);
        }
        ProjectileCoroutine = StartCoroutine(ProjectileRoutine());
    }
    
    public void StopPhase()
    {
        IsInited = false;
    }

    private IEnumerator ProjectileRoutine()
    {
        while (IsInited)
        {
            // The launch point is sampled before the wait, while the aim uses the spider's
            // position at launch time; the direction is the raw vector toward the spider.
            Vector2 attackPoint = ProjectileStartPoint.position;
            yield return new WaitForSeconds(CurrentPhase.AwaitingTimeBeforeAcid);
            // A StopPhase during the delay cancels the pending shot.
            if (!IsInited)
            {
                yield break;
            }
            AdvancedAudioManager.Play(ProjectileThrow, default, false);
            CurrentPhase.ProjectileDescription
                .Launch(attackPoint, Spider.Position - attackPoint, CurrentPhase.ProjectileDamage)
                .OnHit += OnOnHit;
            yield return new WaitForSeconds(CurrentPhase.AwaitingTimeAfterAcid);
        }
    }

    private void OnOnHit(bool isUnit, Projectile projectile)
    {
        projectile.OnHit -= OnOnHit;
        // Unit hits return with no sound and no acid, and the projectile is not destroyed here.
        if (isUnit)
        {
            return;
        }

        AdvancedAudioManager.Play(ProjectileWall, default, false);
        // The gun tracks the acid pool the spider stands in through the pool's trigger.
        CollisionTriggerBase acid = Instantiate(Aoe, projectile.transform.position, Quaternion.identity).GetComponentInChildren<CollisionTriggerBase>();
        if (acid)
        {
            acid.SetHandlerEnter(this);
            acid.SetHandlerExit(this);
        }
        // The break stops after the first collider with a contact handler, so one impact deals
        // acid damage once even if the spider has several colliders in range.
        foreach (Collider2D collider in Physics2D.OverlapCircleAll(projectile.transform.position,
            CurrentPhase.AcidZone, SpiderLayerMask))
        {
            if (collider.gameObject.TryGetComponent(out IContactHealthReceiverHandler handler))
            {
                DamageCallback(CurrentPhase.AcidDamage);
                break;
            }
        }
        Destroy(projectile.gameObject);
    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (SpiderLayerMask.Contains(collision.gameObject.layer))
        {
            // Entering sets the latest pool; leaving only clears it when it is the same pool, so
            // leaving an older overlapping pool keeps the newer one.
            if (trigger != TriggeredAcid)
            {
                TriggeredAcid = trigger;
            }
        }
    }

    public void OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (SpiderLayerMask.Contains(collision.gameObject.layer))
        {
            if (TriggeredAcid == trigger)
            {
                TriggeredAcid = null;
            }
        }
    }
}
