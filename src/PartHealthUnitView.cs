/*
 * Splits an owner's health across several body parts. Each active part gets its own HealthEntity
 * sized to an equal share of the owner's maximum, and the owner is made immortal so that it loses
 * health through part deaths. When a part's health runs out, the part lifts the owner's
 * immortality for one hit equal to the part's maximum, then restores it. Setup runs from OnEnable
 * or Start through RefreshInternal, which waits until the parent health view has an entity.
 * OnDisable removes the subscriptions and clears the init flag.
 */
using UnityEngine;
using Zenject;
using System;
using System.Linq;

public class PartHealthUnitView : MonoBehaviour, IHealthTransmitter, Physics.ICollision
{
    /// <summary>
    /// Sibling parts, refilled by OnValidate from every PartHealthUnitView under the same parent,
    /// so the list includes this component too.
    /// </summary>
    [SerializeField]
    private PartHealthUnitView[] AnotherPart;
    [SerializeField]
    private string OptionalAnimation;
    [SerializeField]
    private string OptionalDamageAnimation = "Hit";
    [SerializeField]
    private string ResetAnimationTrigger = "Reset";
    [SerializeField]
    private HubContactReceiver Receiver;
    [SerializeField]
    private AudioClipContext DamageClip;
    [SerializeField]
    private AudioClipContext DestroyClip;
    [SerializeField]
    private bool IsDisableOnOwnerDeath;
    [SerializeField]
    private Physics.CollisionTriggerBase Trigger;

    private IHealthView HealthView;
    private HealthEntity HealthInternal = new HealthEntity(100, 100);
    private Animator Animator;
    private bool IsInit;

    /// <summary>
    /// Clears the flag so the share is recomputed, for example after the number of active sibling
    /// parts changes.
    /// </summary>
    public void Refresh()
    {
        IsInit = false;
        RefreshInternal();
    }

    private void RefreshInternal()
    {
        if (IsInit)
            return;

        if (HealthView == null || HealthView.HealthEntity == null)
        {
            return;
        }

        HealthInternal.Revive(this, 1f);
        // Counts the active parts, this one included: an owner maximum of 120 shared by four
        // active parts gives each part 30 current and maximum health.
        var count = AnotherPart.Count(x => x.isActiveAndEnabled);

        float damage = Mathf.Ceil(HealthView.HealthEntity.Max / count);

        HealthInternal.SetHealth(damage, damage);

        IsInit = true;
    }

    private void OnValidate()
    {
        AnotherPart = transform.parent.GetComponentsInChildren<PartHealthUnitView>();
    }

    private void Awake()
    {
        HealthView = GetComponentInParent<IHealthView>();
        Animator = GetComponent<Animator>();

        Receiver.Init(x => this);
    }

    /// <summary>
    /// OnEnable and Start both subscribe. Start returns early when OnEnable already initialized, so
    /// the handlers are not attached twice, but Start retries when the owner's entity was still
    /// missing during OnEnable.
    /// </summary>
    private void OnEnable()
    {
        RefreshInternal();

        if (HealthView == null || HealthView.HealthEntity == null)
            return;

        HealthInternal.OnDeath += OnPartDeath;
        HealthInternal.OnChanged += OnChanged;

        HealthView.HealthEntity.OnDeath += OnOwnerDeath;
        // The owner stays immune while parts are active, so its damage arrives through
        // OnPartDeath.
        HealthView.HealthEntity.IsImmortal = true;
    }

    private void Start()
    {
        if (IsInit)
            return;

        RefreshInternal();

        if (HealthView == null || HealthView.HealthEntity == null)
            return;

        HealthInternal.OnDeath += OnPartDeath;
        HealthInternal.OnChanged += OnChanged;

        HealthView.HealthEntity.OnDeath += OnOwnerDeath;
        HealthView.HealthEntity.IsImmortal = true;
    }

    private void OnDisable()
    {
        HealthInternal.OnDeath -= OnPartDeath;
        HealthInternal.OnChanged -= OnChanged;

        HealthView.HealthEntity.OnDeath -= OnOwnerDeath;
        // The owner becomes damageable again once no other part is still active.
        HealthView.HealthEntity.IsImmortal = AnotherPart.Any(x => x != this && x.isActiveAndEnabled);

        // Clearing the flag lets the next OnEnable recompute the share from the parts that are
        // active then.
        IsInit = false;
    }

    private void OnChanged(HealthChangeContext Obj)
    {
        if (Obj.Delta < 0)
        {
            AdvancedAudioManager.Play(
                DamageClip, new AudioContext(transform.position, true), false);

            if (!string.IsNullOrWhiteSpace(OptionalDamageAnimation) && Animator)
            {
                Animator.SetTrigger(OptionalDamageAnimation);
            }
        }
    }

    private void OnOwnerDeath(HealthChangeContext Obj)
    {
        if (IsDisableOnOwnerDeath)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnPartDeath(HealthChangeContext Obj)
    {
        if (Animator && !string.IsNullOrWhiteSpace(OptionalAnimation))
        {
            Animator.SetTrigger(OptionalAnimation);
        }

        // Unsubscribing here means a destroyed part no longer plays hit effects or reacts to
        // further changes.
        HealthInternal.OnDeath -= OnPartDeath;
        HealthInternal.OnChanged -= OnChanged;

        AdvancedAudioManager.Play(
            DestroyClip, new AudioContext(transform.position, true), false);

        // Immortality is lifted only around this single Change call, so the owner loses exactly
        // the part's maximum and is immune again right after.
        HealthView.HealthEntity.IsImmortal = false;

        HealthView.HealthEntity.Change(new HealthChangeContext(
            Obj.Changer, HealthView.Receiver, -HealthInternal.Max, transform.position));
        Log.iDebug("PartHealthUnitView " + HealthInternal.Max.ToString());

        HealthView.HealthEntity.IsImmortal = true;
    }

    public void Reset()
    {
        Animator.SetTrigger(ResetAnimationTrigger);
    }

    public string Name
    {
        get => "PartHealthUnitView";
    }

    public TeamTag Team
    {
        get;
    }

    public HealthEntity Health
    {
        get => HealthInternal;
    }

    public Vector2 Position
    {
        get => transform.position;
    }

    public Physics.CollisionTriggerBase Collision
    {
        get => Trigger;
    }
}
