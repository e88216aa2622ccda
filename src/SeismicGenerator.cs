/*
 * Controls a physical seismic generator that waits at a spawn point, is launched by an impulse,
 * and can be picked up and dropped through its HooverItem. Init must run before Update, which
 * keeps snapping the body to SpawnPoint until the first push. Trigger contacts with spider-layer
 * colliders track whether the generator is inside the spider, raising OnExitFromSpider on exit.
 * Pick and drop switch gravity and forward events, SetActive fires deploy or deactivate animator
 * triggers, and the FX methods spawn the ruin effect and play sounds.
 */
using System;
using UnityEngine;
using Physics;
using Physics.Triggers;

[RequireComponent(typeof(HooverItem))]
public class SeismicGenerator : MonoBehaviour, ICollisionTriggerEnter, ICollisionTriggerExit
{
	private const string DeployTrigger = "OnActivate";
    private const string DeactivateTrigger = "OnDeactivate";

    public event Action OnExitFromSpider = () => { };
    public event Action OnPick = () => { };
    public event Action OnDrop = () => { };
    public event Action OnTakeFromSpawner = () => { };

	[SerializeField] private Animator Animator;
    [SerializeField] private FxExplosion Fx;
    [SerializeField] private Rigidbody2D Ridigbody;
    [SerializeField] private Trigger Trigger;
    [SerializeField] private LayerMask SpiderMask;
	[SerializeField] private GameObject DisableObjectsOnFirstRopping;
    [SerializeField] private HooverItem HooverItem;

    [Header("FX")]
    [SerializeField] private GameObject FxRuin;
    [SerializeField] private AudioClipContext FxRuinSound;
    [SerializeField] private AudioClipContext WaveSound;

    private Transform SpawnPoint;
    /// <summary>
    /// True until the first push; while true, Update holds the body at the spawn point every frame.
    /// </summary>
    private bool IntoTheSpawner = true;
    private SeismicGeneratorDescription Description;

    public bool IntoTheSpider { get; private set; }

    public void Init(Transform spawnPoint, SeismicGeneratorDescription description)
	{
        SpawnPoint = spawnPoint;
        Description = description;
        // Starts as inside the spider; later only the trigger enter and exit handlers change it.
        IntoTheSpider = true;

        // Kinematic while parked, so physics does not move it away from the spawn point.
        Ridigbody.isKinematic = true;

        Trigger.SetHandlerEnter(this);
        Trigger.SetHandlerExit(this);

        HooverItem.OnPicked += OnPicked;
        HooverItem.OnDropped += OnDropped;
    }

	public void PlayWaveSound() => AdvancedAudioManager.Play(WaveSound);

    public void SetPickCondition(Func<bool> condition) => HooverItem.SetPickCondition(condition);

    private void OnDestroy()
    {
        Trigger.RemoveHandlerEnter(this);
        Trigger.RemoveHandlerExit(this);

		if (HooverItem)
		{
            HooverItem.OnPicked -= OnPicked;
            HooverItem.OnDropped -= OnDropped;
        }
    }

    private void Update()
    {
		if (IntoTheSpawner) transform.position = SpawnPoint.position;
    }

    /// <summary>
    /// The first push takes it from the spawner before the impulse, so the body is no longer
    /// kinematic when the impulse is applied.
    /// </summary>
    public void PushToDirection(Vector3 direction, float power)
    {
		// The first push takes it from the spawner before the impulse, so the body is no longer
		// kinematic when the impulse is applied.
		if (IntoTheSpawner) TakeFromSpawner();
        Ridigbody.AddForce(direction.normalized * power, ForceMode2D.Impulse);
	}

    private void TakeFromSpawner()
    {
        IntoTheSpawner = false;
        Ridigbody.isKinematic = false;

        // These objects are turned off only on the first take from the spawner.
        if (DisableObjectsOnFirstRopping)
            DisableObjectsOnFirstRopping.SetActive(false);

        OnTakeFromSpawner();
	}

    public void SetActive(bool state)
    {
        if (state) Animator.SetTrigger(DeployTrigger);
        else Animator.SetTrigger(DeactivateTrigger);
    }

    public void ShowRuinFx()
    {
        var fx = Instantiate(FxRuin);
        fx.transform.position = transform.position;

		AdvancedAudioManager.Play(FxRuinSound, new AudioContext(transform.position));
    }

    private void OnPicked()
	{
        // While held, motion is cleared and gravity is switched off; OnDropped sets gravity back
        // to 1 rather than to a stored earlier value.
        Ridigbody.velocity = default;
        Ridigbody.angularVelocity = default;
		Ridigbody.gravityScale = 0f;
		OnPick();
    }

    private void OnDropped()
    {
        Ridigbody.gravityScale = 1f;
        OnDrop();
    }

    void ICollisionTriggerEnter.OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
		// Entering only sets the flag; leaving clears it and raises OnExitFromSpider.
		if (SpiderMask.Contains(collision.gameObject.layer))
            IntoTheSpider = true;
    }

    void ICollisionTriggerExit.OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)
    {
		if (SpiderMask.Contains(collision.gameObject.layer))
        {
            IntoTheSpider = false;
            OnExitFromSpider();
        }

    }
}
