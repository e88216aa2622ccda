/*
 * Scene zone that pushes its camera description onto the injected CameraEntity while a collider on
 * the chosen layers is inside. Injection registers the zone with the entity. Entering raises
 * OnTriggerStart with the description after Setting prepares it, and exiting or disabling raises
 * OnTriggerEnd. Destruction unregisters the zone.
 */
using UnityEngine;
using Zenject;

namespace Gameplay.View.Cameras
{
    public abstract class CameraTriggerViewBase<T> : MonoBehaviour, ICameraTrigger where T : CameraDescriptionBase
    {
        [SerializeField] private LayerMask LayerMask;
        [SerializeField] private T CameraDescription;

        protected bool IsContains { get; set; }

        private CameraEntity Entity;

        [Inject]
        private void Inject(CameraEntity entity)
        {
            Entity = entity;
            Entity.AddTrigger(this);
        }

        /// <summary>
        /// Disabling always reports an end, so the entity drops the description even if nothing
        /// left the zone.
        /// </summary>
        private void OnDisable()
        {
            EndTrigger();
        }

        protected virtual void OnDestroy()
        {
            Entity.RemoveTrigger(this);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (IsEnterCondition(other))
                StartTrigger();
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (LayerMask.Contains(other.gameObject.layer))
                EndTrigger();
        }

        protected virtual void StartTrigger()
        {
            OnTriggerStart.Invoke(Setting(CameraDescription));
            IsContains = true;
        }

        protected virtual void EndTrigger()
        {
            OnTriggerEnd.Invoke(CameraDescription);
            IsContains = false;
        }

        protected abstract T Setting(T description);

        protected virtual bool IsEnterCondition(Collider2D collider)
        {
            return LayerMask.Contains(collider.gameObject.layer);
        }

        /// <summary>
        /// Empty default handlers let Invoke run with no subscribers.
        /// </summary>
        public event System.Action<CameraDescriptionBase> OnTriggerStart = (a) => { };
        public event System.Action<CameraDescriptionBase> OnTriggerEnd = (a) => { };
    }
}
