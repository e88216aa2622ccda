/*
 * Completion checks that an ability's executor can poll for each unit: a current contact on a
 * masked layer, a per-entity elapsed time, or nearness to a point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Physics;
using Sirenix.Serialization;
using UnityEngine;

public class CollisionTarget : ITarget<LayerMask> {
    public bool CheckCompleted(IUnitEntity entity, LayerMask custom) {
        return entity.Contacts.Any(x => custom.Contains(x.collider.gameObject.layer));
    }
}

public class TimeTarget : ITarget<float> {
    private IDictionary<IUnitEntity, float> SwitchWatches;

    public bool CheckCompleted(IUnitEntity entity, float custom) {
        if (SwitchWatches == null) {
            SwitchWatches = new Dictionary<IUnitEntity, float>();
        }

        // The first poll for an entity starts its timer. For example, with custom 2 started at
        // time 10, the first poll at or after 12 returns true and drops the entry, so the next
        // poll starts a fresh wait.
        if (!SwitchWatches.ContainsKey(entity)) {
            SwitchWatches.Add(entity, Time.time);
        }

        if (SwitchWatches[entity] + custom <= Time.time) {
            SwitchWatches.Remove(entity);
            return true;
        }

        return false;
    }
}

public class WaypointPositionTarget : ITarget<Vector2>, ITarget<(Vector2 waypointPosition, float inaccuracyDistance)> {
    [OdinSerialize] private float InaccuracyDistance = 0.1f;

    public bool CheckCompleted(IUnitEntity entity, Vector2 custom) {
        return Vector2.Distance(entity.Position, custom) < InaccuracyDistance;
    }

    /// <summary>
    /// Only the position is used; the threshold comes from the serialized InaccuracyDistance.
    /// </summary>
    public bool CheckCompleted(IUnitEntity entity, (Vector2 waypointPosition, float inaccuracyDistance) custom) {
        return CheckCompleted(entity, custom.waypointPosition);
    }
}
