/*
 * Drives the hoover's visible body: it can be picked up and dropped, it faces the aim angle, and
 * it turns scrap-trigger contacts into events. Pick parents the body, freezes its physics,
 * disables its collider and plays an animation; Drop reverses this. A collider on the resource
 * layer entering ScrapTrigger raises OnItemSucked with its transform, and one on the
 * resource-computer layer raises OnStartUnloading. The trigger handler is registered in Awake and
 * removed in OnDestroy.
 */
using UnityEngine;
using Physics;
using Physics.Triggers;

[RequireComponent(typeof(Animator), typeof(Rigidbody2D))]
public class ResourceHooverView : MonoBehaviour, ICollisionTriggerEnter
{
    private const string PickAnimationTrigger = "OnPick";
    private const string DropAnimationTrigger = "OnDrop";

    public event System.Action<Transform> OnItemSucked = (_) => { };
    public event System.Action OnStartUnloading = () => { };

    [SerializeField] private Transform SuckPoint;
    [SerializeField] private Trigger PickTrigger;
    [SerializeField] private Trigger ScrapTrigger;
    [SerializeField] private Collider2D Collider;
    [SerializeField] private LayerMask ResourceMask;
    [SerializeField] private LayerMask ResourceComputerMask;

    private Animator AnimatorCached;
    private Rigidbody2D RigidbodyCached;

    /// <summary>
    /// Both components are looked up lazily and cached; RequireComponent ensures they exist.
    /// </summary>
    private Animator Animator
    {
        get
        {
            if (!AnimatorCached)
                AnimatorCached = GetComponent<Animator>();
            return AnimatorCached;
        }
    }

    private Rigidbody2D Rigidbody
    {
        get
        {
            if (!RigidbodyCached)
                RigidbodyCached = GetComponent<Rigidbody2D>();
            return RigidbodyCached;
        }
    }

    public Vector2 SuckPosition => SuckPoint.position;

    private void Awake()
    {
        ScrapTrigger.SetHandlerEnter(this);
    }

    private void OnDestroy()
    {
        ScrapTrigger.RemoveHandlerEnter(this);
    }

    public void Pick(Transform parent = null)
    {
        // Without a parent, the body keeps its place in the hierarchy but is still frozen.
        if (parent)
            transform.SetParent(parent);

        // Kinematic with zeroed velocities, so physics no longer moves the held body.
        Rigidbody.isKinematic = true;
        Rigidbody.velocity = Vector2.zero;
        Rigidbody.angularVelocity = 0f;

        Collider.enabled = false;
        Animator.SetTrigger(PickAnimationTrigger);
    }

    public void Drop()
    {
        transform.SetParent(null);

        Rigidbody.isKinematic = false;

        Collider.enabled = true;
        Animator.SetTrigger(DropAnimationTrigger);
    }

    public void UpdateGunRotation(float angle)
    {
        // Angles beyond ±90 degrees are shifted by 180 and the x scale is mirrored, so the sprite
        // is not drawn upside down, e.g. 135 becomes -45 with scale (-1, 1, 1).
        if (angle > 90f)
        {
            angle -= 180f;
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else if (angle < -90f)
        {
            angle += 180f;
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else
            transform.localScale = Vector3.one;

        transform.right = Vector2.right.Rotate(angle);
    }

    void ICollisionTriggerEnter.OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        // A collider matching both masks raises only OnItemSucked because of the early return;
        // PickTrigger is not checked here.
        if (ScrapTrigger == trigger && ResourceMask.Contains(collision.gameObject.layer))
        {
            OnItemSucked(collision.transform);
            return;
        }

        if (ScrapTrigger == trigger && ResourceComputerMask.Contains(collision.gameObject.layer))
            OnStartUnloading();
    }
}
