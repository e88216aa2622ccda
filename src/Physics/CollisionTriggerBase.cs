using System.Collections.Generic;
using UnityEngine;

namespace Physics
{
	/// <summary>
	///     Base of the trigger components: keeps the enter and exit handlers and calls each of them.
	/// </summary>
	public abstract class CollisionTriggerBase : MonoBehaviour
	{
		private readonly List<ICollisionTriggerEnter> EnterHandlers = new List<ICollisionTriggerEnter>();
		private readonly List<ICollisionTriggerExit> ExitHandlers = new List<ICollisionTriggerExit>();
		private Collider2D collider2D;

		/// <summary>
		/// The collider on this object; looked up on first use, since subclasses own Awake.
		/// </summary>
		public Collider2D Collider => collider2D ? collider2D : collider2D = GetComponent<Collider2D>();

		public void SetHandlerEnter(ICollisionTriggerEnter handler)
		{
			if (!EnterHandlers.Contains(handler))
				EnterHandlers.Add(handler);
		}

		public void RemoveHandlerEnter(ICollisionTriggerEnter handler) => EnterHandlers.Remove(handler);

		public void SetHandlerExit(ICollisionTriggerExit handler)
		{
			if (!ExitHandlers.Contains(handler))
				ExitHandlers.Add(handler);
		}

		public void RemoveHandlerExit(ICollisionTriggerExit handler) => ExitHandlers.Remove(handler);

		/// <summary>
		/// Iterates over a copy, so a handler may remove itself while it is called.
		/// </summary>
		protected void InvokeEnter(Collider2D collision)
		{
			foreach (var handler in EnterHandlers.ToArray())
				handler.OnHandleTriggerEnter(this, collision);
		}

		protected void InvokeExit(Collider2D collision)
		{
			foreach (var handler in ExitHandlers.ToArray())
				handler.OnHandleTriggerExit(this, collision);
		}

		protected virtual void OnDestroy()
		{
			EnterHandlers.Clear();
			ExitHandlers.Clear();
		}
	}
}
