/*
 * Spawns an effect prefab, and can play a sound, whenever something enters an assigned trigger.
 */
using Physics;
using Physics.Triggers;
using UnityEngine;

public class FxTriggerSpawner : MonoBehaviour, ICollisionTriggerEnter
{
    [SerializeField] private Trigger Trigger;

    [SerializeField] private Transform SpawnPoint;
    [SerializeField] private GameObject FxPrefab;

    [SerializeField] private bool CanBeReversed;

    [SerializeField] private AudioClipContext Sound;

    private void Awake()
    {
        Trigger.SetHandlerEnter(this);
    }

    /// <summary>
    /// The handler ignores events from triggers other than its own. The prefab is spawned with no
    /// rotation at SpawnPoint.
    /// </summary>
    void ICollisionTriggerEnter.OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        if (this.Trigger == trigger)
        {
            var obj = Instantiate(FxPrefab, SpawnPoint.position, Quaternion.identity);
            // A collider at or to the right of the trigger's x flips the effect to face left. For
            // example, an x of 3 against a trigger at 2 flips it.
            if (CanBeReversed && collision.transform.position.x >= Trigger.Collider.transform.position.x)
                obj.transform.right = Vector3.left;

            // The sound is skipped when no clip is assigned.
            if (Sound.Clip)
            {
                AdvancedAudioManager.Play(Sound);
            }
        }
    }
}
