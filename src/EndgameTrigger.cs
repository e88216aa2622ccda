/*
 * Sets the chosen profile's endgame flag when a collider accepted by the mask enters the trigger.
 * The flag is never cleared here. The handler is registered at Start and removed on destroy.
 */
using Physics;
using UnityEngine;
using Zenject;

public class EndgameTrigger : MonoBehaviour, ICollisionTriggerEnter
{
    [SerializeField] private CollisionTriggerBase Trigger;
    [SerializeField] private LayerMask Mask;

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
        if (Mask.Contains(collision))
        {
            ProfileContainer.ChooseEntity.IsEndGame = true;
        }
    }
}
