/*
 * Picks a waypoint and moves the unit there, using each waypoint's Mutex field as a claim so units
 * avoid points held by others. The unit prefers a free point other than the last one it used, and
 * claims it when IsTakePosition is set. The claim is released TimeToMutexClear seconds after
 * arriving, or at once on cancellation. Last points are kept per unit in a dictionary shared by
 * all units that use this instance.
 */
using Balance;
using EverydayTools;
using EverydayTools.AI.Unit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class MovingToWaypointAbility : IUnitAbility
{
    [Sirenix.Serialization.OdinSerialize]
    private WaypointData[] Waypoint;
    [Sirenix.Serialization.OdinSerialize]
    private bool IsTakePosition = true;
    [Sirenix.Serialization.OdinSerialize]
    private float TimeToMutexClear = 1f;
    [Sirenix.Serialization.OdinSerialize]
    private string AnimationTrigger = "Walk";
    [Sirenix.Serialization.OdinSerialize]
    private UnitAbilityDescriptionBase<Vector2> Description;

    /// <summary>
    /// Last waypoint chosen for each unit, used to avoid sending a unit back to the same point.
    /// </summary>
    private IDictionary<IUnitEntity, WaypointData> LastPoints = new Dictionary<IUnitEntity, WaypointData>();

    public async Task Execute(AiContext context)
    {
        if (this.LastPoints == null)
        {
            this.LastPoints = new Dictionary<IUnitEntity, WaypointData>();
        }
        if (!this.LastPoints.ContainsKey(context.Unit))
        {
            this.LastPoints.Add(context.Unit, null);
        }
        // Deferred query: it is evaluated again on each use, so it reflects the claims as they
        // stand at that moment.
        IEnumerable<WaypointData> nonMutexWaypoint = this.Waypoint.Where((WaypointData waypoint) => waypoint.Mutex == null);
        WaypointData point;
        // With two or more free points and a previous point, the last point is excluded; e.g. free
        // {A, B} with last A picks B.
        if (nonMutexWaypoint.Count() > 1 && this.LastPoints[context.Unit])
        {
            point = nonMutexWaypoint.Where((WaypointData b) => b != this.LastPoints[context.Unit])
                .Random();
            if (this.IsTakePosition)
            {
                point.Mutex = context.Unit;
            }
        }
        else
        {
            if (nonMutexWaypoint.Any())
            {
                point = nonMutexWaypoint.Random();
                if (this.IsTakePosition)
                {
                    point.Mutex = context.Unit;
                }
            }
            else
            {
                // When every point is claimed, any point is chosen and no claim is made.
                point = this.Waypoint.Random();
            }
        }
        this.LastPoints[context.Unit] = point;
        await this.Description.Execute(context, context.GetWaypointPosition(point), this.AnimationTrigger);
        if (!this.IsTakePosition)
        {
            return;
        }
        if (context.Token.IsCancellationRequested)
        {
            // On cancellation the claim is dropped at once, but only if this unit still holds it.
            if (point.Mutex == context.Unit)
                point.Mutex = null;
            return;
        }
        // Not awaited, so Execute returns at once while the claim stays in place for the delay.
        this.ClearMutex(context.Unit, point);
    }

    /// <summary>
    /// Releases the claim only if the same unit still holds it, so a newer claim by another unit is
    /// kept.
    /// </summary>
    private async void ClearMutex(IUnitEntity entity, WaypointData point)
    {
        await Task.Delay(TimeSpan.FromSeconds((double)this.TimeToMutexClear));
        if (point.Mutex == entity)
        {
            point.Mutex = null;
        }
    }
}
