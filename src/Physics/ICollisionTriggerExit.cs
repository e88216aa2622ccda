using UnityEngine;

namespace Physics
{
	/// <summary>
	///     Interface for processing triggers of exiting.
	/// </summary>
	public interface ICollisionTriggerExit
	{
		/// <summary>
		/// Receives both the trigger that fired and the collider that exited.
		/// </summary>
		void OnHandleTriggerExit(CollisionTriggerBase trigger, Collider2D collision);
	}
}
