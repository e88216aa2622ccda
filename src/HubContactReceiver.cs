/*
 * Contact handler on a 2D collider that answers GetReceiver through a delegate; Init must set the
 * delegate first, or GetReceiver throws NullReferenceException.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class HubContactReceiver : MonoBehaviour, IContactHealthReceiverHandler
{
    Func<Vector3, IHealthReceiver> GetReceiverFunc;

    public void Init(Func<Vector3, IHealthReceiver> getReceiverFunc)
    {
        GetReceiverFunc = getReceiverFunc;
    }
    public IHealthReceiver GetReceiver(Vector3 position)
    {
        return GetReceiverFunc(position);
    }
}
