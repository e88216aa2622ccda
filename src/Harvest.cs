/*
 * Turns resources that touch a trigger into scrap. A collider on the resource layer is matched to
 * a world resource by position, reported to the ScrapProvider, then disposed and dropped from the
 * world list. Registering with the provider in Awake lets its notifications call back OnScrap,
 * which plays the work animation and a 3D sound.
 */
using System.Collections.Generic;
using Physics;
using Physics.Triggers;
using UnityEngine;
using Zenject;

public class Harvest : MonoBehaviour, ICollisionTriggerEnter
{
    [SerializeField]
    private Animator Animator;
    [SerializeField]
    private string AnimationTriggerKey = "Work";
    [SerializeField]
    private AudioClipContext Clip;
    [Space]
    [SerializeField]
    private CollisionTriggerBase Trigger;
    [SerializeField]
    private LayerMask ResourceLayer;

    [Inject]
    private WorldEntity World;
    [Inject]
    private ScrapProvider Scrap;

    private AudioContext Audio;

    private void Awake()
    {
        Scrap.InitView(this);
        Trigger.SetHandlerEnter(this);
        // The sound position is read once here, so it stays at the spot the object had in Awake.
        Audio = new AudioContext() { Position = transform.position, Is3D = true };
    }

    public void OnScrap()
    {
        Animator.SetTrigger(AnimationTriggerKey);
        AdvancedAudioManager.Play(Clip, Audio);
    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (ResourceLayer.Contains(collision))
        {
            var resource = World.GetResourceAtPosition(collision.transform.position);
            if (resource != null)
            {
                Scrap.NotifyScrap(new List<DraggingResourceDescription> { resource.Description });
                resource.Dispose();
                World.LevelResources.Remove(resource);
            }
        }
    }
}
