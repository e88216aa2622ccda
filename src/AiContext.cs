/*
 * Holds the per-unit state an enemy's AI works with, and turns waypoint data into positions
 * through the FoeEntity's waypoint list.
 */
using System.Threading;
using UnityEngine;

public class AiContext {
    public IUnitEntity Unit;
    public UnitDescription Description;

    public FoeEntity FoeEntity;
    public CancellationToken Token;
    public bool CanStartDeathBehaviour;

    public bool IsPause;

    public Vector2 GetWaypointPosition(WaypointData waypoint) {
        for (int i = 0; i < FoeEntity.EnemyWaypoints.Count; i++) {
            if (FoeEntity.EnemyWaypoints[i].PointData == waypoint) {
                // A destroyed waypoint object fails Unity's bool check and gives zero; no match
                // logs an error and also returns zero.
                return FoeEntity.EnemyWaypoints[i] ? FoeEntity.EnemyWaypoints[i].Position : Vector2.zero;
            }
        }

        Log.e($"Can't get waypoint position for {waypoint}");
        return Vector2.zero;
    }
}
