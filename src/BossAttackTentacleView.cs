/*
 * Runs a boss tentacle's repeating strike against the spider and reports hits through a callback.
 * Init stores the attack layer mask, the hit callback and the spider, and creates a hidden
 * warning-zone object. StartPhase cancels any earlier cycle and, if the phase enables tentacles,
 * starts the CutscenePattern coroutine. Each cycle drifts by the phase offset, waits, shows the
 * warning zone, plays the attack animation and lunges to a point captured beside the spider. While
 * the lunge and the after-attack wait run, IsTriggered is set, and a trigger contact on the attack
 * layer fires OnSpiderShot; StopPhase cancels the token and hides the zone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Physics;
using UnityEngine;
using Random = UnityEngine.Random;

public class BossAttackTentacleView : MonoBehaviour, ICollisionTriggerEnter
{
    [SerializeField]
    private CollisionTriggerBase Trigger;

    [SerializeField]
    private Animator Animator;
    
    [SerializeField]
    private string AttackAnimationKey;

    private CancellationTokenSource TokenSource;

    private BossDescription.BossPhase CurrentPhase;

    private SpiderEntity Spider;
    
    private LayerMask AttackLayer;

    private Action OnSpiderShot;

    private bool IsTriggered;

    private Transform AttetionZone;

    void Start()
    {
        Trigger.SetHandlerEnter(this);
    }

    private void OnDestroy()
    {
        Trigger.RemoveHandlerEnter(this);
    }

    /// <summary>
    /// Must run before StartPhase or StopPhase, which use the zone object created here.
    /// </summary>
    public void Init(LayerMask attackLayerMask, Action onSpiderShot, SpiderEntity spider, GameObject attetionZonePrefab)
    {
        AttackLayer = attackLayerMask;
        OnSpiderShot = onSpiderShot;
        
        Spider = spider;
        
        AttetionZone = Instantiate(attetionZonePrefab).transform;
        AttetionZone.gameObject.SetActive(false);
    }

    public void StartPhase(BossDescription.BossPhase phase)
    {
        CurrentPhase = phase;

        // Each coroutine reads its own token when it starts, so cancelling here makes an earlier
        // loop exit at its next check while the new one runs.
        TokenSource?.Cancel();
        TokenSource = new CancellationTokenSource();

        if (phase.IsTentacleEnable)
        {
            StartCoroutine(CutscenePattern());
        }
    }

    public void StopPhase()
    {
        TokenSource?.Cancel();
        IsTriggered = false;
        AttetionZone.gameObject.SetActive(false);
    }

    private IEnumerator CutscenePattern()
    {
        // The waits are built once from the phase and reused for every cycle.
        var awaitingTimeAfterAttack = new WaitForSeconds(CurrentPhase.AwaitingTimeAfterAttack);
        var awaitingCooldown = new WaitForSeconds(CurrentPhase.Cooldown);
        var awaitingTimeBeforeAttack = new WaitForSeconds(CurrentPhase.AwaitingTimeBeforeAttack);
        var awaitingAnimation = new WaitForSeconds(0.2f);
        var token = TokenSource.Token;
        
        while (!token.IsCancellationRequested)
        {
            yield return MoveToOffset(CurrentPhase.MoveToOffsetSpeed,(Vector2)transform.position + CurrentPhase.OffsetSpider,token);
            
            yield return awaitingCooldown;

            // Captured before the warning wait, so the lunge goes to where the spider was then,
            // one unit to its left.
            Vector2 damagePosition = Spider.Position + Vector2.left;

            AttetionZone.position = Spider.Position + Vector2.right;

            if (token.IsCancellationRequested)
                yield break;

            AttetionZone.gameObject.SetActive(true);

            yield return awaitingTimeBeforeAttack;

            if(token.IsCancellationRequested)
                yield break;

            Animator.SetBool(AttackAnimationKey, true);

            yield return awaitingAnimation;

            if (token.IsCancellationRequested)
                yield break;
            
            IsTriggered = true;
            
            // Matching the target's height first makes the lunge a horizontal move.
            transform.position = new Vector3(transform.position.x, damagePosition.y);
            
            yield return MoveToOffset(CurrentPhase.AttackSpeed,damagePosition,token);
            
            yield return awaitingTimeAfterAttack;
            IsTriggered = false;

            if (token.IsCancellationRequested)
            {
                AttetionZone.gameObject.SetActive(false);
                yield break;
            }

            Animator.SetBool(AttackAnimationKey, false);
            AttetionZone.gameObject.SetActive(false);
        }

        AttetionZone.gameObject.SetActive(false);
    }

    private IEnumerator MoveToOffset(float multiplier,Vector3 endPosition, CancellationToken token, Action onEnd = null)
    {
        var startPosition = transform.position;
        float t = 0f;

        // t rises by deltaTime times multiplier, so a move lasts about 1/multiplier seconds: 0.2
        // gives about five seconds and 6 about 0.17.
        while (t < 1f && !token.IsCancellationRequested)
        {
            transform.position = Vector3.LerpUnclamped(startPosition, endPosition, t);
            yield return null;
            t += Time.deltaTime * multiplier;
        }
        
        transform.position = Vector3.LerpUnclamped(startPosition, endPosition, 1f);
        
        onEnd?.Invoke();
    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (IsTriggered)
        {
            if(!AttackLayer.Contains(collision.gameObject.layer))
                return;
            
            // Cleared so that one strike reports at most one hit.
            IsTriggered = false;
            OnSpiderShot.Invoke();
        }
    }
}
