/*
 * Exposes a read-only 2D position for any implementing object.
 */
using UnityEngine;

public interface ITransform
{
	Vector2 Position { get; }
}
