/*
 * Sets the chosen profile's core-found flag when a collider on a masked layer enters the trigger.
 * The handler is registered at Start and removed on destroy.
 */
using Physics;
using UnityEngine;
using Zenject;

public class CoreFindingTrigger : MonoBehaviour, ICollisionTriggerEnter
{
    [SerializeField] private CollisionTriggerBase Trigger;
    [SerializeField] private LayerMask Layer;

    [Inject] private ProfileEntityContainer ProfileContainer;
    
    private void Start()
    {
        Trigger.SetHandlerEnter(this);
    }

    private void OnDestroy()
    {
        Trigger.RemoveHandlerEnter(this);
    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (Layer.Contains(collision.gameObject.layer))
        {
            // The flag is only ever set to true here, so entering again changes nothing.
            ProfileContainer.ChooseEntity.IsCoreFind = true;
        }
    }
}
