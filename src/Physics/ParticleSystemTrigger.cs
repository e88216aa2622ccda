/*
 * Turns particle collisions into enter events: Unity calls OnParticleCollision for this object's
 * ParticleSystem, and InvokeEnter is raised once per Collider2D on the hit object and its
 * children; a hit with no Collider2D raises nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Physics
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleSystemTrigger : CollisionTriggerBase
    {
        private ParticleSystem ParticleSystem;
        private List<ParticleCollisionEvent> collisionEvents;

        private void Awake() => ParticleSystem = GetComponent<ParticleSystem>();

        private void OnParticleCollision(GameObject other)
        {
            var colliders = other.GetComponentsInChildren<Collider2D>();

            for (int i = 0; i < colliders.Length; i++)
            {
                InvokeEnter(colliders[i]);
            }
        }
    }
}
