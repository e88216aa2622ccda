using UnityEngine;

/// <summary>
/// A collider that routes a hit to the health receiver at the hit position.
/// </summary>
public interface IContactHealthReceiverHandler
{
    IHealthReceiver GetReceiver(Vector3 position);
}
