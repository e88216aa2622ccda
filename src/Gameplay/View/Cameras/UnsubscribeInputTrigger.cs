/*
 * Locks player input while a collider on Layer is inside the assigned collision trigger, and
 * unlocks it on exit. The component registers itself as both enter and exit handler in Start and
 * removes itself in OnDestroy.
 */
using Physics;
using UnityEngine;
using Zenject;

namespace Gameplay.View.Cameras
{
    public class UnsubscribeInputTrigger : MonoBehaviour, ICollisionTriggerEnter, ICollisionTriggerExit
    {
        [SerializeField] private CollisionTriggerBase Trigger;
        [SerializeField] private LayerMask Layer;

        [Inject] private PlayerInputSystemHandler Input;

        private void Start()
        {
            Trigger.SetHandlerEnter(this);
            Trigger.SetHandlerExit(this);
        }

        private void OnDestroy()
        {
            Trigger.RemoveHandlerEnter(this);
            Trigger.RemoveHandlerExit(this);
        }

        public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
        {
            // Each matching exit calls UnlockAll at once, with no count of colliders still inside.
            if(Layer.Contains(collision))
                Input.LockAllExcept();
        }

        public void OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision)
        {
            if(Layer.Contains(collision))
            Input.UnlockAll();
        }
    }
}
