/*
 * Plays its clip when the linked trigger reports an entry. It passes its own transform, so the
 * manager creates a detached channel that follows this object.
 */
using Physics;
using UnityEngine;

public class TriggerMusicPlay : MonoBehaviour, ICollisionTriggerEnter
{
	[SerializeField] CollisionTriggerBase Trigger;
	[SerializeField] AudioClipContext ClipContext;
	[SerializeField] bool is3D;

	void Start()
	{
		Trigger.SetHandlerEnter(this);
	}

	void OnDestroy()
	{
		Trigger.RemoveHandlerEnter(this);
	}

	public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
	{
		// The Transform is always set, so each entry adds a new detached channel.
		AdvancedAudioManager.Play(ClipContext, new AudioContext(transform.position, is3D, transform));
	}
}
