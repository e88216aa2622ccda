/*
 * Moves the unit to a fixed waypoint. It resolves the waypoint's position through the context and
 * passes it, with the animation trigger, to a moving description.
 */
using System;
using System.Threading.Tasks;
using Balance;
using UnityEngine;

public class MoveUnitToWaypointAbility : IUnitAbility
{
	[Sirenix.Serialization.OdinSerialize]
	private WaypointData Waypoint;
	[Sirenix.Serialization.OdinSerialize]
	private string AnimationTrigger = "Walk";

	[Sirenix.Serialization.OdinSerialize]
	private UnitAbilityDescriptionBase<Vector2> _MovingAbilityDescriptionDescription;

	public async Task Execute(AiContext context)
	{
		await _MovingAbilityDescriptionDescription.Execute(context, context.GetWaypointPosition(Waypoint), AnimationTrigger);
	}
}
