/*
 * A single mine flies along a curve to its deploy point and arms its trigger collider when the
 * deploy animation state exits. Detonation starts when a living unit enters that trigger or when
 * Detonate is called. After ExplosionDelay it plays the detonation animation and, unless silent,
 * raises OnDetonated so the owner can apply damage. Exiting the detonation animation state
 * destroys the object.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Physics.Triggers;
using UnityEngine;


public class Mine : MonoBehaviour, Physics.ICollisionTriggerEnter, IStateMachineExitReceiver
{
  private const string DeployAnimatorTrigger = "OnDeploy";
  private const string DetonateAnimatorTrigger = "OnDetonate";
  private const string DetonateAnimationTag = "Detonation";
  private const string DeployAnimationTag = "Deploy";


  [SerializeField] private Trigger DetonationTrigger;
  [SerializeField] private CircleCollider2D DetonationCollider;
  [SerializeField] private SpriteRenderer DetonationFx;
  [SerializeField] private Animator Animator;

  private CancellationTokenSource DetonationDelayToken;
  private Action OnDeployCallback;
  private float ExplosionDelay;
  private bool IsDetonationStarted;
  private Coroutine ThrowingCoroutine;

  public event Action<Mine> OnDetonated = a => { };
  public Vector2 Position => transform.position;
  public Vector2 DeployPosition { get; private set; }


  private void OnDestroy()
  {
    // Cancelling ends the pending delay with cancellation, so the animator trigger and OnDetonated
    // after it do not run for a destroyed mine.
    if (DetonationDelayToken != null) DetonationDelayToken.Cancel();
  }


  public static Mine CreateMine(MinefieldDescription description)
  {
    Mine mine = GameObject.Instantiate(description.MinePrefab);
    mine.SetStat(description.TriggerRadius, description.ExplosionDelay);
    return mine;
  }

  private void SetStat(float triggerRadius, float explosionDelay)
  {
    DetonationCollider.radius = triggerRadius;
    // Kept disabled so the mine cannot be set off while flying; it is enabled on exiting the
    // deploy animation state.
    DetonationCollider.gameObject.SetActive(false);

    ExplosionDelay = explosionDelay;
    DetonationTrigger.SetHandlerEnter(this);
  }

  public async void RenderExplosion(float explosionDistance)
  {
    await Task.Yield();
    DetonationFx.size = new Vector2(explosionDistance, DetonationFx.size.y);
  }

  public async void Detonate(bool isSilent = false)
  {
    // Set first so trigger entries during the delay cannot start a second detonation.
    IsDetonationStarted = true;

    if (ThrowingCoroutine != null)
    {
      // Detonating mid-flight stops the mine where it is, and the deploy callback never runs.
      StopCoroutine(ThrowingCoroutine);
      ThrowingCoroutine = null;
    }

    DetonationDelayToken = new CancellationTokenSource();
    // Seconds become milliseconds: 0.25 waits 250 ms.
    await Task.Delay((int)(ExplosionDelay * 1000), DetonationDelayToken.Token);
    
    DetonationDelayToken = null;

    Animator.SetTrigger(DetonateAnimatorTrigger);
    if (!isSilent)
      OnDetonated(this);
  }


  public void Throw(Vector2 startPosition, Vector2 finalPosition, float time, Action onDeployCallback = null)
  {
    transform.position = startPosition;
    DeployPosition = finalPosition;

    ThrowingCoroutine = StartCoroutine(ThrowingProcess(time));
    OnDeployCallback = onDeployCallback;
  }


  private System.Collections.IEnumerator ThrowingProcess(float throwingTime)
  {
    Vector2 startPosition = transform.position;

    float time = 0;
    // The control point sits 2 units left of the start and halfway to the target in height: start
    // (0,0) with target (-0.45,8) gives (-2,4).
    Vector2 middlePoint = new Vector2(startPosition.x - 2, startPosition.y + (DeployPosition.y - startPosition.y) / 2);
    Vector3[] points = { startPosition, middlePoint, DeployPosition };

    do
    {
      transform.position = BezierUtils.CalculatePoint(time / throwingTime, points);
      yield return null;
      time += Time.deltaTime;
    } while (time <= throwingTime);

    // Snaps to the target, since the last sampled time fraction can fall short of 1.
    transform.position = DeployPosition;
    ThrowingCoroutine = null;

    OnDeployCallback?.Invoke();
    Deploy();
  }
  

  private void Deploy() => Animator.SetTrigger(DeployAnimatorTrigger);


  void Physics.ICollisionTriggerEnter.OnHandleTriggerEnter(Physics.CollisionTriggerBase trigger, Collider2D collision)
  {
    if (DetonationTrigger == trigger && !IsDetonationStarted)
    {
      if (collision.TryGetComponent(out UnitViewCollider unit))
      {
        if (unit.Unit.Entity.IsDead) return;
        Detonate();
      }
    }
  }


  void IStateMachineExitReceiver.OnAnimatorExitState(Animator animator, AnimatorStateInfo state)
  {
    if (state.IsTag(DeployAnimationTag))
    {
      DetonationCollider.gameObject.SetActive(true);
    }
    else if (state.IsTag(DetonateAnimationTag))
    {
      Destroy(gameObject);
    }
  }
}
