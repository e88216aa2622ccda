/*
 * Base types for Odin-serialized balance assets; the identifiable variant exposes a serialized
 * private InternalId through a virtual, read-only Id.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Balance {

	public abstract class BalanceObject : SerializedScriptableObject {
	}

	public abstract class IdentifiableBalanceObject : BalanceObject {
		[SerializeField]
		private string InternalId;

		public virtual string Id {
			get {
				return InternalId;
			}
		}
	}
}
