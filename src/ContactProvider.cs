/*
 * Relays trigger enter and exit events from another CollisionTriggerBase, so that this object
 * raises them as its own.
 */
using Physics;
using UnityEngine;

public class ContactProvider : CollisionTriggerBase, ICollisionTriggerEnter, ICollisionTriggerExit
{
    [SerializeField] private CollisionTriggerBase Source;

    /// <summary>
    /// Registration happens in Awake, so Source must be assigned before this object wakes.
    /// OnDestroy removes the same two handlers.
    /// </summary>
    private void Awake()
    {
        Source.SetHandlerEnter(this);
        Source.SetHandlerExit(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Source.RemoveHandlerEnter(this);
        Source.RemoveHandlerExit(this);
    }

    /// <summary>
    /// The trigger argument is ignored, and every event from Source is re-raised through the base
    /// InvokeEnter.
    /// </summary>
    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        InvokeEnter(collision);
    }

    public void OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)
    {
        InvokeExit(collision);
    }
}
