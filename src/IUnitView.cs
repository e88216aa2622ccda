/*
 * Declares a unit view with contact points, a settable position and velocity, and methods that
 * push the unit and render movement in a direction.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IUnitView
{
	IList<ContactPoint2D> Contacts { get; }
	Vector2 Position { get; set; }
	Vector2 Velocity { get; set; }

	void Push(Vector2 direction);
	void RenderMove(Vector2 direction);
}
