/*
 * A physical dock station that sits on a spawn point until its first push, then moves as a 2D
 * rigidbody that can be picked up and dropped through its HooverItem. Init must run first, because
 * it wires the trigger handlers and the pick and drop callbacks that the owning entity listens to.
 * A trigger filtered by a layer mask tracks whether the station overlaps the spider. A stretched
 * sprite link, with a looping idle sound, is shown or hidden on request.
 */
using Physics;
using Physics.Triggers;
using Sirenix.Serialization;
using System;
using System.Threading;
using UnityEngine;

[RequireComponent(typeof(HooverItem))]
public class DocStation : MonoBehaviour, ICollisionTriggerEnter, ICollisionTriggerExit
{
    [SerializeField]
    private Animator Animator;

    [SerializeField]
    private UnityEngine.Rigidbody2D Ridigbody;

    [SerializeField]
    private Trigger Trigger;

    [SerializeField]
    private LayerMask SpiderMask;

    /// <summary>
    /// Turned off once, the first time the station leaves the spawner.
    /// </summary>
    [SerializeField]
    private GameObject DisableObjectsOnFirstRopping;

    [SerializeField]
    private HooverItem HooverItem;

    [SerializeField]
    private UnityEngine.SpriteRenderer Link;

    [Header("FX")]
    [SerializeField]
    private GameObject FxRuin;

    [SerializeField]
    private AudioClipContext FxRuinSound;

    [SerializeField]
    private AudioClipContext IdleSound;

    /// <summary>
    /// Set in Init. While the station is still in the spawner, Update copies this position onto it
    /// every frame.
    /// </summary>
    private Transform SpawnPoint;

    private DocStationDescription Description;

    /// <summary>
    /// True from creation until the first push. While it is true, the station is pinned to
    /// SpawnPoint.
    /// </summary>
    private bool IntoTheSpawner = true;

    /// <summary>
    /// Non-null exactly while the idle sound started by ShowLink is playing. HideLink cancels it
    /// and sets it back to null.
    /// </summary>
    private CancellationTokenSource IdleAudioCancellationToken;

    public bool IntoTheSpider { get; private set; }

    public event Action OnExitFromSpider = () => { };

    public event Action OnPick = () => { };

    public event Action OnDrop = () => { };

    public event Action OnTakeFromSpawner = () => { };

    private const string DeployTrigger = "OnActivate";

    private const string DeactivateTrigger = "OnDeactivate";

    private const float PPUCoef = 1.66666666666f;

    public void Init(Transform spawnPoint, DocStationDescription description)
    {
        SpawnPoint = spawnPoint;
        Description = description;

        // The station starts inside the spider and kinematic, so physics does not move it until
        // TakeFromSpawner releases it.
        IntoTheSpider = true;
        Ridigbody.isKinematic = true;

        Trigger.SetHandlerEnter(this);
        Trigger.SetHandlerExit(this);

        HooverItem.OnPicked += OnPicked;
        HooverItem.OnDropped += OnDropped;
    }

    public void SetPickCondition(Func<bool> condition)
    {
        HooverItem.SetPickCondition(condition);
    }

    private void OnDestroy()
    {
        Trigger.RemoveHandlerEnter(this);
        Trigger.RemoveHandlerExit(this);

        if(HooverItem)
        {
            HooverItem.OnPicked -= OnPicked;
            HooverItem.OnDropped -= OnDropped;
        }
    }

    private void Update()
    {
        if(IntoTheSpawner)
        {
            transform.position = SpawnPoint.position;
        }
    }

    /// <summary>
    /// The first push releases the station from the spawner before the impulse is applied; a
    /// kinematic body would not respond to the force. The direction is normalized, so only power
    /// sets the size of the impulse.
    /// </summary>
    public void PushToDirection(Vector3 direction, float power)
    {
        if(IntoTheSpawner)
        {
            TakeFromSpawner();
        }

        Ridigbody.AddForce(direction.normalized * power, ForceMode2D.Impulse);
    }

    private void TakeFromSpawner()
    {
        IntoTheSpawner = false;
        Ridigbody.isKinematic = false;

        if(DisableObjectsOnFirstRopping)
        {
            DisableObjectsOnFirstRopping.SetActive(false);
        }

        OnTakeFromSpawner.Invoke();
    }

    public void SetActive(bool state)
    {
        if(state)
        {
            Animator.SetTrigger(DeployTrigger);
            return;
        }

        Animator.SetTrigger(DeactivateTrigger);
    }

    /// <summary>
    /// Points the link's right axis along direction and stretches its width to the direction length
    /// times PPUCoef. A direction of length 3 gives a width of 5.
    /// </summary>
    public void ShowLink(Vector2 direction)
    {
        if(!Link.enabled)
        {
            Link.enabled = true;
        }

        // Lets the link be refreshed repeatedly while starting the idle sound only once.
        if(IdleAudioCancellationToken == null)
        {
            Debug.LogError("Play sound");
            IdleAudioCancellationToken = new CancellationTokenSource();
            AdvancedAudioManager.Play(IdleSound, default, false, IdleAudioCancellationToken);
        }

        Link.transform.right = direction;
        Link.size = new Vector2(direction.magnitude * PPUCoef, Link.size.y);
    }

    public void HideLink()
    {
        // Link is tested as a Unity object first, so nothing is done to it once it has been
        // destroyed.
        if(Link && Link.enabled)
        {
            Link.enabled = false;
        }

        if (IdleAudioCancellationToken != null)
        {
            IdleAudioCancellationToken.Cancel();
            IdleAudioCancellationToken = null;
            Debug.LogError("Stop sound");
        }
    }

    public void ShowRuinFx()
    {
        var fx = Instantiate(FxRuin);
        fx.transform.position = transform.position;

        AdvancedAudioManager.Play(FxRuinSound, new AudioContext(transform.position));
    }

    /// <summary>
    /// Freezes the body while it is carried: velocity and spin are cleared and gravity is turned
    /// off. OnDropped restores gravity to 1.
    /// </summary>
    private void OnPicked()
    {
        Ridigbody.velocity = new Vector2();
        Ridigbody.angularVelocity = 0;
        Ridigbody.gravityScale = 0;

        OnPick();
    }

    private void OnDropped()
    {
        Ridigbody.gravityScale = 1;

        OnDrop();
    }

    /// <summary>
    /// Only colliders whose layer is in SpiderMask count. Entering one marks the station as inside
    /// the spider.
    /// </summary>
    void ICollisionTriggerEnter.OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (SpiderMask.Contains(collision.gameObject.layer))
        {
            IntoTheSpider = true;
        }
    }

    /// <summary>
    /// Leaving the spider clears the flag and raises OnExitFromSpider, which the entity uses to try
    /// to activate the station.
    /// </summary>
    void ICollisionTriggerExit.OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (SpiderMask.Contains(collision.gameObject.layer))
        {
            IntoTheSpider = false;

            OnExitFromSpider();
        }
    }
}
