/*
 * Moves the spider along y: Update slides it by a signed speed, casting for enemy-layer colliders
 * ahead and letting the injected CheckBlockedMoving delegate decide whether to stay put, while
 * SetPosition keeps the hero at the docking module point. Docking, undocking, death and dashes
 * fire animator triggers and store callbacks, which the animator state enter and exit receivers
 * invoke when tagged states are reached. Most sounds are held by CancellationTokenSource fields,
 * cancelled and replaced as movement, dash and attach states change. Two triggers record where the
 * player is. Init must run before movement starts, since moving reads Description and writes Hero.
 */
using System.Collections;
using System.Threading;
using UnityEngine;

public class Spider : MonoBehaviour, Physics.ICollisionTriggerEnter, Physics.ICollisionTriggerExit, IStateMachineExitReceiver, IStateMachineEnterReceiver, IHealthView
{
    #region constants

    /// <summary>
    /// Animator parameter names set by the movement and snow code.
    /// </summary>
    private const string MovingAnimationSpeed = "MovingSpeed";
    private const string CanFastMovingAnimatorKey = "CanFastMoving";
    private const string MoveTrigger = "IsMoving";
    private const string SnowedAnimatorKey = "IsSnowing";

    /// <summary>
    /// These are matched against animator state tags, except DeathTrigger and the three
    /// DashDown/DashUp keys, which are animator parameters.
    /// </summary>
    private const string MovingTag = "Moving";
    private const string DockingTag = "Docking";
    private const string UndockingTag = "Undocking";
    private const string DockingRayTag = "DockingRay";
    private const string DeathTrigger = "Death";
    private const string DeathTag = "Death";
    private const string DashDownPrepare = "Dash_Prepare";
    private const string DashDownEnd = "Dash_End";
    private const string DashDownAnimatorKey = "DashDown";
    private const string DashDownTriggerKey = "DashDownTrigger";
    private const string DashUpAnimatorKey = "DashUp";
    private const string InsidesHidingShow = "InsidesHidingSnow";

    #endregion

    [SerializeField]
    private SpiderDamageView DamageView;

    [SerializeField]
    private SpriteRenderer SnowView;

    [SerializeField]
    private Animator Animator;

    [SerializeField]
    private Animator DockingAnimator;

    [SerializeField]
    private GameObject PlayerView;
    [SerializeField]
    private Transform DockingModulePoint;
    [SerializeField]
    private Transform BombSpawner;
    [SerializeField]
    private Transform DocStantionSpawner;
    [SerializeField]
    private Transform SeismicGeneratorSpawner;
    [SerializeField]
    private Transform MineSpawnPoint;

    [SerializeField]
    private DronesWaypoints DronesWaypointsContainer;
    [SerializeField]
    private Physics.Triggers.Trigger Trigger;

    [SerializeField]
    private Physics.Triggers.Trigger SpiderLocationTrigger;

    [SerializeField]
    private LayerMask PlayerLayerMask;
    [SerializeField]
    private LayerMask EnemyLayerMask;

    [SerializeField]
    private ShopPoint Shop;

    [SerializeField]
    private HubContactReceiver ContactReceiver;
    [SerializeField]
    private AudioClipContext DamageHubContext;

    [SerializeField]
    private Transform DashCreatingPoint;
    [SerializeField]
    private Transform LinkPoint;

    [SerializeField]
    private GameObject[] RainFxs;

    [SerializeField]
    private WaypointsHolder WaypointsHolder;

    [SerializeField]
    private SpawnPointsHolder SpawnHolder;

    [SerializeField]
    private AttachingCallbackBehaviour AttachingBehaviour;

    public SpiderDrillView DrillView;

    public Vector2 PlayerModulePosition => DockingModulePoint.position;

    public Transform BombSpawnPoint => BombSpawner;
    public Transform DocStantionSpawnPoint => DocStantionSpawner;
    public DronesWaypoints DronesWaypoints => DronesWaypointsContainer;
    public Transform SeismicGeneratorSpawnPoint => SeismicGeneratorSpawner;
    public Transform PlayerModulePoint => DockingModulePoint;
    public Transform MineFieldSpawnPoint => MineSpawnPoint;
    public WaypointsHolder EnemyWaypointsHolder => WaypointsHolder;
    public SpawnPointsHolder EnemySpawnHolder => SpawnHolder;

    public bool IsPlayerIntoModule { get; set; }
    public bool IsPlayerIntoSpider { get; set; }

    public bool IsMoving { get; set; }

    /// <summary>
    /// Starts as a no-op lambda, so the trigger handlers can raise it with no subscribers.
    /// </summary>
    public event System.Action<bool> OnChangePlayerIntoPlayerState = a => { };

    [SerializeField]
    private float RaycastDistance = 7f;

    /// <summary>
    /// Receives enemy hits and a flag. The flag is false when GetNextPosition asks whether to stop,
    /// and a true result blocks the step. It is true when FinishMoving reports what lies ahead, and
    /// then the result is ignored. Until Init replaces it, any hit blocks.
    /// </summary>
    private System.Func<RaycastHit2D[], bool, bool> CheckBlockedMoving = (RaycastHit2D[] a, bool b) => true;

    private SpiderDescription Description;
    private IUnitEntity Hero;

    /// <summary>
    /// Signed speed along y: the sign is the travel direction, and zero makes Move do nothing.
    /// </summary>
    private float CurrentSpeed;

    /// <summary>
    /// Last input passed to TryStartMoving. A zero, or a sign that differs from CurrentSpeed, puts
    /// the spider into stopping.
    /// </summary>
    private float MoveDirection;

    /// <summary>
    /// Once set, the animator shows idle while the spider keeps sliding at CurrentSpeed; only
    /// FinishMoving clears it.
    /// </summary>
    private bool IsStoping;

    /// <summary>
    /// Set from the tier in UpdateFastMoving and pushed to the animator only when a move starts.
    /// </summary>
    private bool CanFastMoving;

    private bool CanFasterMoving;

    private System.Action OnDockingAnimationCompleted;

    private System.Action OnUndockingAnimationCompleted;

    private System.Action OnDockingRayStarted;

    private System.Action OnDeathAnimationCompleted;

    private System.Action OnDashDownStart;

    private System.Action OnDashDownEnd;

    /// <summary>
    /// Movement sounds: idle loop, start cue and finish cue. Null means the sound is not playing,
    /// and each is cancelled and nulled to stop it.
    /// </summary>
    private CancellationTokenSource MovingToken;
    private CancellationTokenSource MovingStartToken;
    private CancellationTokenSource MovingFinishToken;

    /// <summary>
    /// Sounds for attaching and detaching the player; starting one cancels the other.
    /// </summary>
    private CancellationTokenSource AttachPlayerToken;
    private CancellationTokenSource DeattachPlayerToken;
    /// <summary>
    /// Loop played during a dash; each Dash replaces it and EndDash cancels it.
    /// </summary>
    private CancellationTokenSource DashLongToken;

    /// <summary>
    /// Loop for the hook reeling back, cancelled when the return finishes.
    /// </summary>
    private CancellationTokenSource ReturnHookToken;

    /// <summary>
    /// True from Dash until HookReturnCoroutine ends; a dash-start event that arrives while it is
    /// false spawns no hook.
    /// </summary>
    private bool IsDash;

    /// <summary>
    /// Hook and link are created when a downward dash starts and destroyed by HookReturnCoroutine.
    /// </summary>
    private HookView Hook;

    private LinkView Link;

    /// <summary>
    /// Looks up the collider on ContactReceiver on each read.
    /// </summary>
    public Collider2D HealthCollider => ContactReceiver.GetComponent<Collider2D>();
    public IHealthReceiver Receiver { get; private set; }

    /// <summary>
    /// Health views under the spider follow the hull, the health whose death kills the spider,
    /// rather than the shield that takes damage first.
    /// </summary>
    HealthEntity IHealthView.HealthEntity => InternalHealth;
    private HealthEntity InternalHealth;

    /// <summary>
    /// Stores dependencies before the spider can move. On each contact the hub plays the hit sound
    /// at the spider's position and then asks getBlockFunc which receiver to return, so the
    /// receiver is chosen per hit, not fixed here. The idle sound starts with no cancellation
    /// source.
    /// </summary>
    public void Init(SpiderDescription description, IUnitEntity hero, System.Func<IHealthReceiver> getBlockFunc, System.Func<RaycastHit2D[], bool, bool> checkBlockingMove, IHealthReceiver receiver, HealthEntity internalHealth)
    {
        Description = description;

        Hero = hero;

        CheckBlockedMoving = checkBlockingMove;

        Receiver = receiver;
        InternalHealth = internalHealth;

        DamageView.Init(internalHealth);

        ContactReceiver.Init(a =>
        {
            AdvancedAudioManager.Play(DamageHubContext, new AudioContext(transform.position, true, null), true, null);

            return getBlockFunc.Invoke();
        }
        );

        AdvancedAudioManager.Play(Description.Idle, new AudioContext(transform.position, true, transform), false, null);
    }

    /// <summary>
    /// Tier 3 enables fast moving only, tier 4 and up enable both flags, and lower tiers clear
    /// both.
    /// </summary>
    public void UpdateFastMoving(int currentTier)
    {
        CanFastMoving = currentTier >= 3;
        CanFasterMoving = currentTier >= 4;
    }

    /// <summary>
    /// Registers for enter and exit on both triggers; the handlers tell the triggers apart, and
    /// OnDestroy removes all four registrations.
    /// </summary>
    private void Awake()
    {
        Trigger.SetHandlerEnter(this);
        Trigger.SetHandlerExit(this);

        SpiderLocationTrigger.SetHandlerEnter(this);
        SpiderLocationTrigger.SetHandlerExit(this);
    }

    private void OnDestroy()
    {
        Trigger.RemoveHandlerEnter(this);
        Trigger.RemoveHandlerExit(this);

        SpiderLocationTrigger.RemoveHandlerEnter(this);
        SpiderLocationTrigger.RemoveHandlerExit(this);
    }

    private void Update()
    {
        Move();
    }

    /// <summary>
    /// Runs each frame while speed is nonzero. Example: moving up at CurrentSpeed 3,
    /// TryStartMoving(0, …) sets MoveDirection 0. Sign(3) is 1, so IsStoping becomes true and the
    /// animator gets 0 while the slide continues, until FinishMoving, called when a Moving-tagged
    /// state exits, zeroes the speed.
    /// </summary>
    private void Move()
    {
        if (CurrentSpeed == 0)
        {
            return;
        }

        // Input that matches the motion again does not clear this, so a reversal cannot be undone
        // mid-slide.
        if (!IsStoping && MoveDirection != Mathf.Sign(CurrentSpeed))
        {
            IsStoping = true;
        }

        Animator.SetInteger(MoveTrigger, IsStoping ? 0 : (int)Mathf.Sign(CurrentSpeed));

        var nextPosition = GetNextPosition();

        // A blocked step returns the current position, so nothing is written that frame.
        if (nextPosition != transform.position)
        {
            SetPosition(nextPosition);
        }
    }

    /// <summary>
    /// Also moves the hero to the docking module point, keeping it there as the spider moves.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        transform.position = position;
        Hero.Position = PlayerModulePosition;
    }

    public void OpenShop(System.Action onCloseShop) => Shop.OnInteract(onCloseShop);

    /// <summary>
    /// MoveDirection updates on every call, but speed and animation speed are set only by the first
    /// nonzero input while not moving. Example: TryStartMoving(1, 3) gives CurrentSpeed 3. A later
    /// TryStartMoving(-1, 5) leaves it at 3 and, through Move, starts stopping. The idle loop
    /// starts only if none is playing.
    /// </summary>
    public void TryStartMoving(float move, float moveSpeed)
    {
        MoveDirection = move;

        if (!IsMoving && move != 0)
        {
            IsMoving = true;
            CurrentSpeed = Mathf.Sign(move) * moveSpeed;

            SetAnimationSpeed(moveSpeed);

            if (MovingToken == null)
            {
                MovingToken = new CancellationTokenSource();
                AdvancedAudioManager.Play(Description.MovingIdle, default, false, MovingToken);
            }
        }


        // A zero input plays the finish cue only while a start cue is playing, so repeated zero
        // calls play it once.
        if (move != 0)
        {
            TryPlayStartMovingAudio();
        }
        else
        {
            PlayFinishMovingAudio();
        }
    }

    /// <summary>
    /// Animation speed comes from SpeedCurve evaluated at moveSpeed, not from the raw speed.
    /// </summary>
    private void SetAnimationSpeed(float moveSpeed)
    {
        Animator.SetBool(CanFastMovingAnimatorKey, CanFastMoving);
        Animator.SetFloat(MovingAnimationSpeed, Description.SpeedCurve.Evaluate(moveSpeed));
    }

    /// <summary>
    /// Returns if a start cue is already running; otherwise it cuts any finish cue so the two never
    /// overlap.
    /// </summary>
    private void TryPlayStartMovingAudio()
    {
        if (MovingStartToken != null)
        {
            return;
        }

        if (MovingFinishToken != null)
        {
            MovingFinishToken.Cancel();
            MovingFinishToken = null;
        }

        MovingStartToken = new();
        AdvancedAudioManager.Play(Description.MovingStart, default, true, MovingStartToken);
    }

    /// <summary>
    /// Swaps the running start cue for the finish cue; with no start cue, nothing plays.
    /// </summary>
    private void PlayFinishMovingAudio()
    {
        if (MovingStartToken == null)
        {
            return;
        }

        MovingStartToken.Cancel();
        MovingStartToken = null;

        MovingFinishToken = new();
        AdvancedAudioManager.Play(Description.MovingFinish, default, true, MovingFinishToken);
    }

    /// <summary>
    /// Clearing the direction first makes the non-forced FinishMoving stop the idle loop and skip
    /// the blocking raycast.
    /// </summary>
    public void DockingInterupted()
    {
        MoveDirection = 0;
        FinishMoving(false);
    }

    /// <summary>
    /// Forced calls, and calls with no direction held, stop the idle loop. A non-forced call with a
    /// direction still held keeps the loop and casts RaycastDistance that way, passing any enemy
    /// hits to CheckBlockedMoving with true. Either way the spider stops and the animator returns
    /// to idle; start and finish cues are left alone.
    /// </summary>
    public void FinishMoving(bool forced = false)
    {
        if (forced || MoveDirection == 0)
        {
            if (MovingToken != null)
            {
                MovingToken.Cancel();
                MovingToken = null;
            }
        }

        if (MoveDirection != 0 && !forced)
        {
            var hits = Physics2D.RaycastAll(transform.position, Vector2.up * MoveDirection, RaycastDistance, EnemyLayerMask);

            if (hits.Length > 0)
            {
                CheckBlockedMoving.Invoke(hits, true);
            }
        }

        IsMoving = false;
        IsStoping = false;
        CurrentSpeed = 0;
        Animator.SetInteger(MoveTrigger, 0);
    }

    /// <summary>
    /// Advances y by CurrentSpeed times deltaTime and leaves x and z as they are. Example:
    /// CurrentSpeed -2 at deltaTime 0.02 lowers y by 0.04. A downward cast of RaycastDistance then
    /// runs, and if it hits an enemy and CheckBlockedMoving returns true, the unchanged position is
    /// returned.
    /// </summary>
    private Vector3 GetNextPosition()
    {
        var nextPosition = transform.position;
        nextPosition.y += CurrentSpeed * Time.deltaTime;

        if (nextPosition.y < transform.position.y)
        {
            var underHits = Physics2D.RaycastAll(transform.position, Vector2.down, RaycastDistance, EnemyLayerMask);

            if (underHits.Length > 0 && CheckBlockedMoving	.Invoke(underHits, false))
            {
                return transform.position;
            }
        }

        if (nextPosition.y > transform.position.y)
        {
            var upHits = Physics2D.RaycastAll(transform.position, Vector2.up, RaycastDistance, EnemyLayerMask);

            if (upHits.Length > 0 && CheckBlockedMoving.Invoke(upHits, false))
            {
                return transform.position;
            }
        }

        return nextPosition;
    }

    public void CloseShop() => Shop.OnQuitInteract();

    /// <summary>
    /// A forced stop comes first, so the spider docks standing still. Both callbacks replace
    /// earlier ones: completion runs when a Docking-tagged state exits, and the ray callback runs
    /// when a DockingRay-tagged state is entered.
    /// </summary>
    public void Dock(System.Action onDockingAnimationCompletedCallback, System.Action onDockingRayStarted)
    {
        FinishMoving(true);
        Animator.SetTrigger("OnDock");
        AdvancedAudioManager.Play(Description.Docking, default, false, null);

        OnDockingAnimationCompleted = onDockingAnimationCompletedCallback;
        OnDockingRayStarted = onDockingRayStarted;
    }

    /// <summary>
    /// Unlike Dock, this does not stop movement. The callback runs when an Undocking-tagged state
    /// exits; isSilent only drops the sound.
    /// </summary>
    public void Undock(System.Action onUndockingAnimationCompletedCallback, bool isSilent)
    {
        Animator.SetTrigger("OnUndock");

        if (!isSilent)
        AdvancedAudioManager.Play(Description.Undocking, default, false, null);

        OnUndockingAnimationCompleted = onUndockingAnimationCompletedCallback;
    }

    /// <summary>
    /// The callback runs when a Death-tagged state exits; the death sound plays only when not
    /// silent and a clip is assigned.
    /// </summary>
    public void Kill(System.Action onDeathAnimationCompletedCallback, bool isSilent = false)
    {
        FinishMoving(true);
        OnDeathAnimationCompleted = onDeathAnimationCompletedCallback;
        Animator.SetTrigger(DeathTrigger);

        if (!isSilent)
        if (Description.DeathSpider.Clip)
        {
            AdvancedAudioManager.Play(Description.DeathSpider, default, false, null);
        }
    }

    /// <summary>
    /// When a Dash_Prepare-tagged state exits, the caller's start callback runs first, then the
    /// handler below, then the long loop. Up and down dashes share that tag and the same trigger,
    /// and the up/down bool picks the branch. When a Dash_End-tagged state exits, the end callback
    /// runs, followed by a forced stop.
    /// </summary>
    public void Dash(System.Action onDashStartCallback, System.Action onDashEndCallback, bool isDown)
    {
        FinishMoving(true);

        IsDash = true;

        DashLongToken = new CancellationTokenSource();

        OnDashDownStart = onDashStartCallback;
        OnDashDownStart += () =>
        {
            FinishMoving(true);

            // Returning here skips only the hook; the long-loop handler added later is a separate
            // delegate and still plays.
            if (!IsDash)
            {
                return;
            }

            if (isDown)
            {
                // The hook appears at DashCreatingPoint, and Link is initialised with the hook's
                // transform and LinkPoint.
                Hook = Instantiate(Description.HookPrefab, DashCreatingPoint.position, DashCreatingPoint.rotation);
                Link = Instantiate(Description.DashLink);
                Link.Init(Hook.transform, LinkPoint);
            }
        };

        OnDashDownEnd = onDashEndCallback;
        OnDashDownEnd += () =>
        {
            FinishMoving(true);
        };

        AdvancedAudioManager.Play(isDown ? Description.DashDownPrepare : Description.DashUpPrepare, default, false, null);
        OnDashDownStart += () => { AdvancedAudioManager.Play(isDown ? Description.DashDownLong : Description.DashUpLong, default, true, DashLongToken); };

        Animator.SetBool(isDown ?  DashDownAnimatorKey : DashUpAnimatorKey, true);
        Animator.SetTrigger(DashDownTriggerKey);
    }

    /// <summary>
    /// Reels a downward dash's hook back. After 1.2 s of real time, unaffected by timeScale, it
    /// lerps the hook from where it stopped toward LinkPoint's current position each frame. t grows
    /// by 4 per second, so the reel takes about a quarter second. Hook and link are then destroyed
    /// and IsDash is cleared.
    /// </summary>
    private IEnumerator HookReturnCoroutine()
    {
        var returnedHookSpeed = 4;

        if (Hook)
        {
            Hook.Disable();

            var startPoint = Hook.transform.position;

            ReturnHookToken = new CancellationTokenSource();
            AdvancedAudioManager.Play(Description.DashDownLong, default, true, ReturnHookToken);

            yield return new WaitForSecondsRealtime(1.2f);

            float t = 0;
            // Unity's bool conversion is false for destroyed objects, so the loop ends early if
            // either is destroyed elsewhere.
            while (t < 1f && Hook && Link)
            {
                Hook.transform.position = Vector3.Lerp(startPoint, LinkPoint.position, t);
                yield return null;
                t += Time.deltaTime * returnedHookSpeed;
            }

            ReturnHookToken.Cancel();
        }

        if (Hook && Hook.gameObject)
        {
            Destroy(Hook.gameObject);
        }

        if (Link && Link.gameObject)
        {
            Destroy(Link.gameObject);
        }

        IsDash = false;
    }

    /// <summary>
    /// Expects a prior Dash, since DashLongToken is dereferenced. Both dash bools are cleared
    /// whatever the direction; only a downward dash starts the reel-back.
    /// </summary>
    public void EndDash(bool isDown)
    {
        DashLongToken.Cancel();
        AdvancedAudioManager.Play(isDown ? Description.DashDownEnd : Description.DashUpEnd, default, false, null);
        FinishMoving(true);
        Animator.SetBool(DashDownAnimatorKey, false);
        Animator.SetBool(DashUpAnimatorKey, false);

        if (isDown)
        {
            StartCoroutine(HookReturnCoroutine());
        }
    }

    /// <summary>
    /// Showing activates PlayerView at once. A silent call runs the callback immediately, with no
    /// animation or sound; otherwise the callback is stored in an AttachingBehaviour completion
    /// field.
    /// </summary>
    public void UpdatePlayerView(bool state, System.Action attachingCallback, bool isSilent = false)
    {
        if (state)
        {
            PlayerView.SetActive(true);
        }


        if (isSilent)
        {
            attachingCallback.Invoke();

            return;
        }


        if (state)
        {
            Attaching(attachingCallback);
        }
        else
        {
            Deattaching(attachingCallback);
        }
    }

    private void Attaching(System.Action attachingCallback)
    {
        AttachLogic(ref AttachingBehaviour.AttachingAnimationCompleted, attachingCallback, "Attach", Description.ConnectPlayer,ref AttachPlayerToken, ref DeattachPlayerToken);
    }

    private void Deattaching(System.Action attachingCallback)
    {
        // Appended after the caller's callback, so the player view hides only when the stored
        // callback is invoked, after the caller's own code.
        attachingCallback += () => PlayerView.SetActive(false);

        AttachLogic(ref AttachingBehaviour.DeattachingAnimationCompleted, attachingCallback, "Deattach", Description.DisconnectPlayer, ref DeattachPlayerToken, ref AttachPlayerToken);
    }

    /// <summary>
    /// Ref parameters let one routine serve both directions. It writes the callback into the chosen
    /// AttachingBehaviour field, fires the trigger, cancels the opposite direction's sound, and
    /// starts its own sound only if a clip is assigned.
    /// </summary>
    private void AttachLogic(ref System.Action usingCallback, System.Action callBack, string triggerKey, AudioClipContext clip, ref CancellationTokenSource source, ref CancellationTokenSource anotherSource)
    {
        usingCallback = callBack;

        DockingAnimator.SetTrigger(triggerKey);

        if (anotherSource != null)
        {
            anotherSource.Cancel();
            anotherSource = null;
        }

        if (clip.Clip)
        {
            source = new CancellationTokenSource();
            AdvancedAudioManager.Play(clip, default, true, source);
        }
    }

    /// <summary>
    /// Ignores other triggers and colliders outside PlayerLayerMask. The module trigger only sets
    /// its flag; the location trigger also raises OnChangePlayerIntoPlayerState.
    /// </summary>
    void Physics.ICollisionTriggerEnter.OnHandleTriggerEnter(Physics.CollisionTriggerBase trigger, Collider2D collision)
    {
        if ((Trigger != trigger && SpiderLocationTrigger != trigger) || PlayerLayerMask.Contains(collision.gameObject.layer) == false)
        {
            return;
        }

        if (Trigger == trigger)
        {
            IsPlayerIntoModule = true;
        }

        if(trigger == SpiderLocationTrigger)
        {
            IsPlayerIntoSpider = true;
            OnChangePlayerIntoPlayerState(IsPlayerIntoSpider);
        }
    }
    /// <summary>
    /// Mirrors the enter handler, clearing the same flags.
    /// </summary>
    void Physics.ICollisionTriggerExit.OnHandleTriggerExit(Physics.CollisionTriggerBase trigger, Collider2D collision)
    {
        if ((Trigger != trigger && SpiderLocationTrigger != trigger) || PlayerLayerMask.Contains(collision.gameObject.layer) == false)
        {
            return;
        }

        if (Trigger == trigger)
        {
            IsPlayerIntoModule = false;
        }

        if (trigger == SpiderLocationTrigger)
        {
            IsPlayerIntoSpider = false;
            OnChangePlayerIntoPlayerState(IsPlayerIntoSpider);
        }
    }

    /// <summary>
    /// Checks tags in order and handles only the first match. A Moving-tagged exit calls the
    /// non-forced FinishMoving, so a held direction still gets its blocking check.
    /// </summary>
    void IStateMachineExitReceiver.OnAnimatorExitState(Animator animator, AnimatorStateInfo state)
    {
        if (state.IsTag(DockingTag))
        {
            OnDockingAnimationCompleted?.Invoke();
            return;
        }

        if (state.IsTag(UndockingTag))
        {
            OnUndockingAnimationCompleted?.Invoke();
            return;
        }

        if (state.IsTag(MovingTag))
        {
            FinishMoving();
            return;
        }

        if (state.IsTag(DeathTag))
        {
            OnDeathAnimationCompleted?.Invoke();
            return;
        }

        if (state.IsTag(DashDownPrepare))
        {
            OnDashDownStart?.Invoke();
            return;
        }

        if (state.IsTag(DashDownEnd))
        {
            OnDashDownEnd?.Invoke();
            return;
        }

        if (state.IsTag(InsidesHidingShow))
        {
            SetSnowState(false);
        }
    }

    /// <summary>
    /// On state entry, only the docking ray start is signalled.
    /// </summary>
    void IStateMachineEnterReceiver.OnAnimatorEnterState(Animator animator, AnimatorStateInfo state)
    {
        if (state.IsTag(DockingRayTag))
        {
            OnDockingRayStarted?.Invoke();
        }
    }

    /// <summary>
    /// The animator flag and the snow sprite switch together; the InsidesHidingSnow exit turns both
    /// off.
    /// </summary>
    public void SetSnowState(bool state)
    {
        Animator.SetBool(SnowedAnimatorKey, state);
        SnowView.gameObject.SetActive(state);
    }

    /// <summary>
    /// Applies the state to every rain effect object.
    /// </summary>
    public void SetRainState(bool state)
    {
        for (int i = 0; i < RainFxs.Length; i++)
        {
            RainFxs[i].SetActive(state);
        }
    }
}
