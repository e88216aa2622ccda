/*
 * Drives a physics resource object through its pickup lifecycle. Start can freeze it and make it
 * transparent until OnPickup restores full alpha, unfreezes it and deactivates an optional object.
 * Until DisableIgnoringCollisions is called, every contact with a collider on its own layer is
 * switched to ignored and recorded, and that call restores all recorded pairs. A joint breaking on
 * this object raises OnRoppingBreak.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResourceView : MonoBehaviour
{
    [SerializeField] private Collider2D Collider;
    [SerializeField] private Rigidbody2D Rigidbody;

    [SerializeField] private GameObject DisableObjectOnRopping;

    [SerializeField] private bool IsKinematicBeforeFirstPickup;
    [SerializeField] private bool IsHideBeforeFirstPickup;
    [SerializeField] private bool IsIgnoreHoover;

    public event Action OnRoppingBreak = () => { };

    /// <summary>
    /// Records every collider pair that OnCollisionEnter2D set to ignored, so that
    /// DisableIgnoringCollisions can turn those pairs back on.
    /// </summary>
    private IList<Collider2D> IngoringColliders = new List<Collider2D>();

    /// <summary>
    /// Starts true, so same-layer contacts are ignored from the first frame until
    /// DisableIgnoringCollisions clears the flag.
    /// </summary>
    private bool IsIgnoring = true;

    private SpriteRenderer SpriteRenderer;

    public Sprite SpriteView => SpriteRenderer.sprite;

    public bool IgnoreHoover => IsIgnoreHoover;

    private void Reset()
    {
        Rigidbody = GetComponentInChildren<Rigidbody2D>();
        Collider = GetComponentInChildren<Collider2D>();
    }

    private void Start()
    {
        // Only the first SpriteRenderer under this object is used, both here and by SpriteView.
        SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        ChangeFreezeState(IsKinematicBeforeFirstPickup);
        var color = SpriteRenderer.color;
        // Alpha 0 hides the sprite while the renderer stays enabled. OnPickup later sets alpha
        // back to 1.
        color.a = IsHideBeforeFirstPickup ? 0 : 1;
        SpriteRenderer.color = color;
    }

    public void DisableIgnoringCollisions()
    {
        IsIgnoring = false;
        foreach (var ingoringCollider in IngoringColliders)
        {
            Physics2D.IgnoreCollision(Collider, ingoringCollider, false);
        }
        // Clearing the list stops a second call from restoring pairs that were already restored.
        IngoringColliders.Clear();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only contacts that happen while ignoring is on and that share this object's layer are
        // ignored, for example two resources touching each other.
        if (IsIgnoring 
            && collision.gameObject.layer == this.gameObject.layer)
        {
            Physics2D.IgnoreCollision(Collider, collision.collider, true);
            IngoringColliders.Add(collision.collider);
        }
    }

    public void PushToDirection(Vector3 direction, float power)
    {
        // The direction is normalized, so the impulse magnitude equals power. A zero direction
        // normalizes to zero and applies no force.
        Rigidbody.AddForce(direction.normalized * power, ForceMode2D.Impulse);
    }

    public void OnPickup()
    {
        var color = SpriteRenderer.color;
        color.a = 1;
        SpriteRenderer.color = color;
        ChangeFreezeState(false);

        if (DisableObjectOnRopping)
        {
            DisableObjectOnRopping.SetActive(false);
        }
    }

    /// <summary>
    /// Fires for any 2D joint on this object that breaks.
    /// </summary>
    private void OnJointBreak2D(Joint2D brokenJoint)
    {
        OnRoppingBreak();
    }

    public void ChangeFreezeState(bool isState)
    {
        // True freezes all position and rotation axes. False removes every constraint.
        Rigidbody.constraints = isState ? 
            RigidbodyConstraints2D.FreezeAll :
            RigidbodyConstraints2D.None;
    }

    public void UpdateRender(ResourceView resourceView)
    {
        var spriteRenderer = resourceView.GetComponentInChildren<SpriteRenderer>();
        // Copies only the sprite, taken from the first SpriteRenderer under the other resource.
        // Colour and alpha stay as they are.
        this.SpriteRenderer.sprite = spriteRenderer.sprite;
    }
}
