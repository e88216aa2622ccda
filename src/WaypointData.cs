/*
 * A tagged waypoint asset whose Mutex object is cleared when it is disabled.
 */
using Balance;
using UnityEngine;

public class WaypointData : BalanceObject
{
    public PointTag Tag;
    
    public object Mutex;

    private void OnDisable()
    {
        Mutex = null;
    }
}
