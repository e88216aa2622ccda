using UnityEngine;

namespace Physics
{
	/// <summary>
	///     Interface for processing triggers of entering.
	/// </summary>
	public interface ICollisionTriggerEnter
	{
		/// <summary>
		/// Receives both the trigger that fired and the collider that entered.
		/// </summary>
		void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision);
	}
}
