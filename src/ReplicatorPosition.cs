/*
 * Holds a serializable array of 2D offsets describing replicator positions.
 */
using System;
using UnityEngine;

[Serializable]
public struct ReplicatorPosition
{
	public Vector2[] Offset;
}
