/*
 * Aims a drill gun at the mouse cursor or at the smoothed gamepad stick direction on every physics
 * step, mirrors the sprite once the aim passes vertical, and reports the barrel position through
 * an event. A Free/Drilling/Sucking state drives the animator flags, the suck effect, a looping
 * suck sound and the suck trigger collider. Drill rays are drawn per index by outside callers
 * through ShowRays, UpdateRayAngle, Animate and HideRays. Trigger-enter callbacks from both
 * triggers are filtered by layer mask into the item-suck and start-unloading events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Physics;
using Physics.Triggers;
using UnityEngine;
using Zenject;

public class DrillGun : MonoBehaviour, ICollisionTriggerEnter
{
    /// <summary>
    /// Animator parameter names; they must match the controller's bool and trigger names.
    /// </summary>
    private const string SuckTriggerKey = "IsSuck";
    private const string DrillTriggerKey = "Drill";
    private const string DestroyTriggerKey = "Destroy";

    [SerializeField] private Trigger SuckTrigger;
    [SerializeField] private Trigger ScrapTrigger;
    
    [SerializeField] private SpriteRenderer DrillGunViewBack;
    [SerializeField] private SpriteRenderer DrillGunViewFront;
    /// <summary>
    /// Indexed in step with DrillFlashes: HideRays walks DrillRays.Count and uses the same index
    /// into DrillFlashes, so that list needs at least as many entries.
    /// </summary>
    [SerializeField] private List<SpriteRenderer> DrillRays;
    /// <summary>
    /// Picked by level index in SetGunLevel; each entry supplies a back and a front sprite.
    /// </summary>
    [SerializeField] private List<SpriteFrontBack> DrillGunLevels;
    [SerializeField] private SpriteRenderer SuckFx;
    
    [SerializeField] private List<Transform> DrillFlashes;
    [SerializeField] private Transform GunBarrelPoint;
    [SerializeField] private LayerMask ResourceMask;
    [SerializeField] private LayerMask ResourceComputerMask;
    [SerializeField]
    private AudioClipContext SuckingClipContext;
    
    [Inject] private CursorEntity Cursor;
    [Inject] private PlayerEntity Player;

    public event Action<Transform> OnItemSuck = delegate { };
    public event Action OnStartUnloading = delegate {};
    public event Action<Vector2> OnGunBarrelPositionChanged = delegate { };
    public event Action<DrillGunState> OnResetState = delegate {  };
    public event Action OnDropHooverItem = delegate {  };
    
    private UnitEntity Hero;

    private DrillGunState State;

    private CancellationTokenSource SuckingClipToken;

    private Animator AnimatorCached;
    private Vector2 aimDirection;
    /// <summary>
    /// Fetched lazily and re-fetched if the cached component has been destroyed, because Unity's
    /// bool check treats a destroyed object as false.
    /// </summary>
    private Animator Animator
    {
        get
        {
            if (!AnimatorCached)
            {
                AnimatorCached = GetComponent<Animator>();
            }
            return AnimatorCached;
        }
    }

    public float Angle { get; private set; }
    public bool IsMirrored => transform.localScale.x < 0;
    /// <summary>
    /// Sucking is refused while drilling or while an item is already held.
    /// </summary>
    public bool CanSucking => State != DrillGunState.Drilling && HooverItem == null;
    public Vector2 GunBarrelPosition => GunBarrelPoint.position;
    public Vector2 GunDirection { get; private set; }
    public HooverItem HooverItem { get; set; }

    /// <summary>
    /// Gamepad aim smoothing rate; at a 0.02 s step the lerp moves 20% of the way toward the stick
    /// direction.
    /// </summary>
    private float gamepadAimLerpCoef = 10f;
    private Vector2 cursorPosition = Vector2.zero;

    /// <summary>
    /// Registers this object as the enter handler on both triggers. The suck trigger stays inactive
    /// until StartSucking, and HideRays also resets the drill animator flag.
    /// </summary>
    private void Awake()
    {
        SuckTrigger.SetHandlerEnter(this);
        ScrapTrigger.SetHandlerEnter(this);
        HideRays();
        SuckFx.enabled = false;
        SuckTrigger.gameObject.SetActive(false);
    }

    private void Start()
    {
        // Looping suck audio is tied to this source so StopSucking can cancel it.
        SuckingClipToken = new CancellationTokenSource();
        Hero = Player.HeroEntity as UnitEntity;
        transform.localPosition = Vector3.zero;
    }

    private void OnDestroy()
    {
        SuckTrigger.RemoveHandlerEnter(this);
        ScrapTrigger.RemoveHandlerEnter(this);
    }

    private void FixedUpdate()
    {
        UpdateGunRotation();
    }

    private void UpdateGunRotation()
    {
        // With a mouse, the direction runs from the hero to the cursor's world position. With a
        // gamepad, the last stick direction above the 0.1 dead zone is kept, and a smoothed
        // unit-length vector is used directly as the direction.
        if (InputModeUtil.CurrentInputMode == InputMode.KeyboardAndMouse)
        {
            cursorPosition = Cursor.GetCursorWorldPosition();
            GunDirection = cursorPosition - Hero.Position;
        }
        else
        {
            if (Cursor.GetAimDirection().magnitude > 0.1f)
            {
                aimDirection = Cursor.GetAimDirection().normalized;
            }
            // Unclamped, so if deltaTime times the rate exceeds 1 the result overshoots the target
            // direction.
            cursorPosition = Vector2.LerpUnclamped(cursorPosition, aimDirection, Time.deltaTime * gamepadAimLerpCoef);
            GunDirection = cursorPosition;
        }
        // Signed angle from the x axis, in the range -180..180.
        var angle = Vector2.SignedAngle(Vector2.right, GunDirection);
        
        // The transform is only rewritten when the angle changes, but the barrel event still fires
        // on every step.
        if (angle != Angle)
        {
            Angle = angle;
            UpdateGunRotation(Angle);
        }

        OnGunBarrelPositionChanged.Invoke(GunBarrelPosition);
    }

    /// <summary>
    /// Folds the angle into -90..90 and flips x scale for the other half. Example: 120 becomes -60
    /// with scale -1, so the mirrored barrel faces 120 degrees.
    /// </summary>
    public void UpdateGunRotation(float angle)
    {
        if (angle > 90)
        {
            angle -= 180;
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else if (angle < -90)
        {
            angle += 180;
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            transform.localScale = Vector3.one;
        }

        transform.right = VectorExt.Rotate(Vector2.right, angle);
    }

    /// <summary>
    /// Same folding as UpdateGunRotation but leaves the transform alone; -150 returns 30.
    /// </summary>
    public float ClampAngle(float angle)
    {
        if (angle > 90)
        {
            angle -= 180;
        }
        else if (angle < -90)
        {
            angle += 180;
        }

        return angle;
    }

    /// <summary>
    /// Reports the current state to listeners without changing it.
    /// </summary>
    public void ResetState()
    {
        OnResetState?.Invoke(State);
    }

    /// <summary>
    /// Only sets the state; the drill animator flag is raised separately by Animate.
    /// </summary>
    public void StartDrilling()
    {
        State = DrillGunState.Drilling;
    }

    public void StopDrilling()
    {
        Animator.SetBool(DrillTriggerKey, false);
        State = DrillGunState.Free;
    }

    public void StartSucking()
    {
        // Everything is skipped when the effect renderer has been destroyed, so the state stays
        // unchanged.
        if (SuckFx && SuckFx != null)
        {
            SuckFx.enabled = true;
            Animator.SetBool(SuckTriggerKey, true);
            AdvancedAudioManager.Play(SuckingClipContext, default(AudioContext), true, SuckingClipToken);
            State = DrillGunState.Sucking;
            SuckTrigger.gameObject.SetActive(true);
        }
    }

    public void StopSucking()
    {
        if (SuckFx && SuckFx != null)
        {
            // A cancelled source cannot be reused, so a fresh one is made for the next
            // StartSucking.
            SuckingClipToken.Cancel();
            SuckingClipToken = new CancellationTokenSource();
            SuckFx.enabled = false;
            // Animator and trigger are checked because this can run while the object is being torn
            // down.
            if (Animator)
            {
                Animator.SetBool(SuckTriggerKey, false);
            }

            State = DrillGunState.Free;
            if (SuckTrigger)
            {
                SuckTrigger.gameObject.SetActive(false);
            }
        }
    }

    public void DestroyBlock()
    {
        Animator.SetTrigger(DestroyTriggerKey);
    }

    /// <summary>
    /// Stretches ray sprite width to the hit distance. A point with x at or below -200 hides the
    /// flash.
    /// </summary>
    public void ShowRays(int index, float distance, Vector2 point)
    {
        DrillRays[index].enabled = true;
        DrillRays[index].size = new Vector2(distance, DrillRays[index].size.y);
        DrillFlashes[index].gameObject.SetActive(point.x > -200);
        DrillFlashes[index].transform.position = point;
    }

    /// <summary>
    /// When mirrored and more than one ray is active, the first and last ray sizes swap; with
    /// rayCount 3, rays 0 and 2 trade sizes.
    /// </summary>
    public void Animate(int rayCount)
    {
        if (IsMirrored)
        {
            if (rayCount > 1)
            {
                Vector2 temp = DrillRays[0].size;
                DrillRays[0].size = DrillRays[rayCount - 1].size;
                DrillRays[rayCount - 1].size = temp;
            }
        }

        Animator.SetBool(DrillTriggerKey, true);
    }
    
    public void HideRays()
    {
        for (int i = 0; i < DrillRays.Count; i++)
        {
            DrillRays[i].enabled = false;
            DrillFlashes[i].gameObject.SetActive(false);
        }
        StopDrilling();
    }
    
    /// <summary>
    /// The gun is briefly set to angle 0 with normal scale so transform.right is the plain x axis.
    /// The ray is rotated relative to that, which leaves it with a local offset of angle, and then
    /// the stored Angle is restored.
    /// </summary>
    public void UpdateRayAngle(int index, float angle)
    {
        UpdateGunRotation(0);
        var direction = transform.right;
        DrillRays[index].transform.right = VectorExt.Rotate(direction, angle);
        UpdateGunRotation(Angle);
    }

    /// <summary>
    /// Detaches the held item and clears the reference; returns false when nothing is held.
    /// </summary>
    public bool TryDropHooverItem()
    {
        if (HooverItem)
        {
            HooverItem.RemoveJoint();
            HooverItem = null;
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// A level at or beyond the list size leaves the sprites unchanged; a negative level would
    /// throw on indexing.
    /// </summary>
    public void SetGunLevel(int level)
    {
        if (DrillGunLevels.Count > level)
        {
            DrillGunViewBack.sprite = DrillGunLevels[level].Back;
            DrillGunViewFront.sprite = DrillGunLevels[level].Front;
        }
    }

    /// <summary>
    /// The trigger's identity decides which mask applies; colliders on other layers are ignored.
    /// </summary>
    void ICollisionTriggerEnter.OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (SuckTrigger == trigger && ResourceMask.Contains(collision.gameObject.layer))
        {
            OnItemSuck(collision.transform);
        }
        else if (ScrapTrigger == trigger && ResourceComputerMask.Contains(collision.gameObject.layer))
        {
            OnStartUnloading();
        }
    }
    

    public enum DrillGunState
    {
        Free,
        Drilling,
        Sucking
    }
}
