using System.Collections.Generic;
using Physics;
using UnityEngine;

/// <summary>
/// Position adds a setter on top of ITransform's read-only Position.
/// </summary>
public interface IUnitEntity : ITransform, ICollision
{
	Vector2 MovingDirection { get; }
	IList<ContactPoint2D> Contacts { get; }
	IList<Waypoint> UnitWaypoints { get; }
	/// <summary>
	/// Multiplier on movement speed, changed through SetMovingSpeedModifier.
	/// </summary>
	float MovingSpeedModifier { get; }
	Vector2 Velocity { get; }
	string Name { get; }
	bool IsDead { get; }
	CollisionTriggerBase Collision { get; }
	Vector2 Position { get; set; }

	void Move(Vector2 direction);
	void RotateDirection(Vector2 direction);
	void ReflectY(float value);
	void Stop();
	void Slow(float value);
	void SetMovingSpeedModifier(float value);
	void Tick();
	/// <summary>
	/// Push entity in direction with animation curve speed change
	/// </summary>
	/// <param name="direction">Direction to push</param>
	/// <param name="distance">Distance in units to reach away</param>
	/// <param name="speed">Speed modifier just for this push</param>
	/// <param name="curve">Animation curve how to speed up and slow down</param>
	void Push(Vector2 direction, float distance, float speed, AnimationCurve curve);
	void SetActive(bool isActive);
	/// <summary>
	/// One overload takes an animator trigger name; the other sets a named state on or off.
	/// </summary>
	void SetState(string trigger);
	void SetState(string state, bool isState);
	void Destroy();
}
