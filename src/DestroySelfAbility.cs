/*
 * Plays out a unit's death. It disables every 2D collider under the unit's collision parent and
 * sets the death animation state. It then plays a sound after an optional delay, waits out the
 * rest of the destroy delay, clears the state and destroys the unit.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

[Serializable]
public class DestroySelfAbility : IUnitAbility
{
    public string AnimationTrigger = "Death";
    public float AwaitedBetweenDestroy = 0.5f;
    public AudioClipContext ClipContext;
    public float AwaitedSoundPlay;

    public virtual async Task Execute(AiContext context)
    {
        var colliders = context.Unit.Collision.transform.parent.GetComponentsInChildren<Collider2D>();
        foreach (var collider in colliders)
        {
            collider.enabled = false;
        }

        context.Unit.SetState(AnimationTrigger);

        if (AwaitedSoundPlay > 0)
        {
            await Task.Delay(TimeSpan.FromSeconds(AwaitedSoundPlay));
        }

        AdvancedAudioManager.Play(ClipContext, new AudioContext(context.Unit.Position));

        // The sound delay counts toward the total: e.g. 0.5 s total with a 0.2 s sound delay waits
        // another 0.3 s, and a sound delay at or above the total adds no wait.
        var timeForDestroy = AwaitedBetweenDestroy - AwaitedSoundPlay;
        if (timeForDestroy > 0)
        {
            await Task.Delay(TimeSpan.FromSeconds(timeForDestroy));
        }

        context.Unit.SetState(AnimationTrigger, false);
        context.Unit.Destroy();
    }
}
