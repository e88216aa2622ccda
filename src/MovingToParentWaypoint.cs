/*
 * Sends the unit toward a random waypoint of its parent, found through the injected foe entity,
 * with no animation trigger.
 */
using System.Threading.Tasks;
using Helpers;
using Zenject;

public class MovingToParentWaypoint : IUnitAbility
{
	[Inject]
	private FoeEntity Foe;
	public UnitAbilityDescriptionBase<UnityEngine.Vector2> Description;

	public async Task Execute(AiContext context)
    {
        // Yields once before the parent lookup, so the lookup runs after control has returned to
        // the caller.
        await Task.Yield();
        var entity = Foe.GetParent(context.Unit);
        await Description.Execute(context, entity.UnitWaypoints.Random().Position, "");
    }
}
