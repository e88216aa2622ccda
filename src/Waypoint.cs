/*
 * Exposes a waypoint's data asset and world position, giving zero once the object or its transform
 * is destroyed.
 */
using Balance;
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    [SerializeField]
    private PointTag Tag;

    [SerializeField]
    private WaypointData WaypointData;

    public WaypointData PointData => WaypointData;

    public Vector2 Position
    {
        get
        {
            if(!this || !transform) // Destroyed
                return Vector2.zero;

            return transform.position;
        }
    }
}
