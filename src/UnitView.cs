/*
 * Unity-side body of a unit. It holds the rigidbody, animator, trigger and colliders and exposes
 * them to the UnitEntity that registers itself through SetEntity. Position is cached in
 * InternalPosition: the setter writes it, and UpdatePosition refreshes it from the transform.
 * Readers therefore see the value from the last tick, not the live transform. The Position setter,
 * Velocity and UpdatePosition use Unity's null check, so they do no harm or return zero after
 * destruction.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Physics;

public class UnitView : MonoBehaviour, IUnitView, IHealthView,
    ICollisionTriggerEnter, ICollisionTriggerExit
{
    public UnitEntity Entity { get; private set; }
    public CollisionTriggerBase TriggerBase => Trigger;

    public IHealthReceiver Receiver => Entity;

    /// <summary>
    /// This is null until SetEntity runs, so health lookups through IHealthView return null on a
    /// fresh view.
    /// </summary>
    HealthEntity IHealthView.HealthEntity => Entity?.Health;

    [SerializeField]
    private Rigidbody2D Rigidbody;

    [SerializeField]
    private Animator Animator;

    [SerializeField]
    private CollisionTriggerBase Trigger;

    [SerializeField]
    private Collider2D[] Colliders;

    [SerializeField]
    private bool RotateToMoveDirection;

    public Waypoint[] Waypoints;
    
    private Vector2 InternalPosition;

    private void Awake()
    {
        // These registrations pair with the removals in OnDestroy, so the trigger does not keep
        // this view as a handler after it is destroyed.
        Trigger.SetHandlerEnter(this);
        Trigger.SetHandlerExit(this);
    }

    private void OnDestroy()
    {
        Trigger.RemoveHandlerEnter(this);
        Trigger.RemoveHandlerExit(this);
    }

    public void SetEntity(UnitEntity entity)
    {
        Entity = entity;
    }

    /// <summary>
    /// Builds a new list on each call from every collider that still exists, so callers get a
    /// snapshot rather than live data.
    /// </summary>
    public IList<ContactPoint2D> Contacts
    {
        get
        {
            var result = new List<ContactPoint2D>();
            foreach (var collider in Colliders)
            {
                if (collider)
                {
                    var collisions = new List<ContactPoint2D>();
                    collider.GetContacts(collisions);
                    result.AddRange(collisions);
                }
            }

            return result;
        }
    }

    public virtual Vector2 Position 
    {
        get
        {
            return InternalPosition;
        }
        set
        {
            // Skips the transform write after destruction, but still updates the cached value.
            if (this && transform)
            {
                transform.position = value;
            }
            InternalPosition = value;
        }
        
    }

    public virtual Vector2 Velocity 
    {
        get
        {
            if (this == false || Rigidbody == false)
            {
                return Vector2.zero;
            }

            return Rigidbody.velocity;
        }
        set
        {
            if (this && Rigidbody)
            {
                Rigidbody.velocity = value;
            }
        }
    }

    public void Push(Vector2 direction)
    {
        Rigidbody.AddForce(direction, ForceMode2D.Impulse);
    }

    public virtual void RenderMove(Vector2 direction)
    {
        if (RotateToMoveDirection && direction.x != 0)
        {
            Vector3 scale = transform.localScale;
            // Flips the view horizontally by the sign of x and keeps its size: scale 2 moving left
            // becomes -2. A zero x keeps the previous facing.
            scale.x = Mathf.Sign(direction.x) * Mathf.Abs(scale.x);
            transform.localScale = scale;
        }
    }

    public void Hit()
    {
        // Entity must be set, because the hit sound comes from its description.
        AdvancedAudioManager.Play(
            Entity.Description.HitSound, new AudioContext(transform.position, true), true);

        if (Animator)
        {
            Animator.SetTrigger("OnHit");
        }
    }

    public void SetStateAnimation(string trigger)
    {
        if (Animator)
        {
            Animator.SetTrigger(trigger);
        }
    }

    public void UpdatePosition()
    {
        // Falls back to zero once the view is destroyed, so a destroyed unit reads as being at the
        // origin.
        InternalPosition = this && transform ? (Vector2)transform.position : Vector2.zero;
    }

    public void Kill()
    {
        if (this)
        {
            Destroy(gameObject);
        }
    }

    void ICollisionTriggerEnter.OnHandleTriggerEnter(
        CollisionTriggerBase trigger, Collider2D collision)
    {
    }

    void ICollisionTriggerExit.OnHandleTriggerExit(
        CollisionTriggerBase trigger, Collider2D collision)
    {
    }

    /// <summary>
    /// Bool counterpart of the trigger overload, for animator states that stay set until they are
    /// changed again.
    /// </summary>
    public void SetStateAnimation(string State, bool IsState)
    {
        if (Animator)
        {
            Animator.SetBool(State, IsState);
        }
    }
}
