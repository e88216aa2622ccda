/*
 * While a collider on PlayerLayer is inside the trigger, pauses TimeEntity and unsubscribes the
 * player, passing itself as the key; exit resumes both. Handlers are registered in OnEnable and
 * removed in OnDisable.
 */
using Physics;
using UnityEngine;
using Physics.Triggers;
using Zenject;

namespace Gameplay.View.Cameras
{
    public class UnsubscribePlayerTriggerView : MonoBehaviour, ICollisionTriggerEnter, ICollisionTriggerExit
    {
        [SerializeField] private Trigger Trigger;
        [SerializeField] private LayerMask PlayerLayer;

        [Inject] private TimeEntity TimeEntity;
        [Inject] private PlayerEntity Player;

        private void OnEnable()
        {
            Trigger.SetHandlerEnter(this);
            Trigger.SetHandlerExit(this);
        }

        private void OnDisable()
        {
            // Disabling calls Disable first, so time and the player subscription are restored even
            // if the player is still inside, and this also runs when no entry happened.
            Disable();
            Trigger.RemoveHandlerEnter(this);
            Trigger.RemoveHandlerExit(this);
        }
        public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
        {
            if (!PlayerLayer.Contains(collision.gameObject.layer))
                return;
            TimeEntity.Pause(this);
            Player.Unsubscribe(this);
        }

        public void OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)
        {
            if (!PlayerLayer.Contains(collision.gameObject.layer))
                return;
            Disable();
        }

        private void Disable()
        {
            TimeEntity.Play(this);
            Player.Subscribe(this);
        }
    }
}
