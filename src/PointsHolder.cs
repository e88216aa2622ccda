/*
 * Collects on Awake every descendant of this object that has a T component, searching depth-first
 * so that a child's descendants are listed before the child itself.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class PointsHolder<T> : MonoBehaviour
{
    public List<T> Points { get; private set; } = new List<T>();

    private void Awake()
    {
        FindWaypoints(transform);
    }

    private void FindWaypoints(Transform parent)
    {
        foreach (Transform child in parent)
        {
            if (child.childCount > 0) // We have childrens
                FindWaypoints(child);

            if (child.TryGetComponent(out T waypoint))
                Points.Add(waypoint);
        }
    }
}
