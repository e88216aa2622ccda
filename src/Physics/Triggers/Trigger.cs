using UnityEngine;

namespace Physics.Triggers
{
	/// <summary>
	///     Forwards the trigger messages of its own collider to the handlers.
	/// </summary>
	[RequireComponent(typeof(Collider2D))]
	public class Trigger : CollisionTriggerBase
	{
		private void OnTriggerEnter2D(Collider2D collision) => InvokeEnter(collision);

		private void OnTriggerExit2D(Collider2D collision) => InvokeExit(collision);
	}
}
