/*
 * Moves a unit toward a waypoint along one axis, through a description that takes a position and a
 * speed. It can also turn the move into a kamikaze dive. In that mode the descent races a contact
 * watcher on a linked token, and the token is cancelled when either finishes. On a matching
 * contact, the unit damages the touched receiver and plays an explosion trigger. After 300 ms it
 * damages itself by its current health and blocks the death behaviour.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Helpers;
using Sirenix.Serialization;
using UnityEngine;

[Serializable]
public class LandingUnitAbility : IUnitAbility, IHealthTransmitter
{
	private enum Axis
	{
		X,
		Y
	}

	[SerializeField]
	private WaypointData Waypoint;
	[SerializeField]
	private float Speed;
	[SerializeField]
	private Axis LandingAxis;
	[SerializeField]
	private UnitAbilityDescriptionBase<(Vector2 pos, float speed)> Description;
	[SerializeField]
	private string AnimationState = "Landing";

	[SerializeField]
	private bool IsKamikaze;
	[SerializeField]
	private float Damage;
	[SerializeField]
	private LayerMask Layer;
	[SerializeField]
	private string ExplosionAnimationTrigger = "Kamikaze";

	public async Task Execute(AiContext context)
	{
        var pos = context.GetWaypointPosition(Waypoint);
        // Axis X keeps the unit's current y so only x changes, and Axis Y keeps x; e.g. a unit at
        // (3,5) with waypoint (8,1) on axis X targets (8,5).
        if (LandingAxis == Axis.X)
        {
            pos.y = context.Unit.Position.y;
        }
        else if (LandingAxis == Axis.Y)
        {
            pos.x = context.Unit.Position.x;
        }
        if (!IsKamikaze)
        {
            await Descent(context);
            return;
        }
		var linkedCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(context.Token);
        // The copy carries the linked token, so cancelling it stops only this ability's tasks and
        // not the caller's; only these four fields are copied.
        var newContext = new AiContext() { Description = context.Description, FoeEntity = context.FoeEntity, Token = linkedCancellationToken.Token, Unit = context.Unit };
        await Task.WhenAny(Descent(newContext), OnCollision(newContext));
		// Stops whichever task is still running once the first one completes.
		linkedCancellationToken.Cancel();



		async Task OnCollision(AiContext aiContext)
        {
            // Polls on each yield for a contact on the layer whose collider has a handler. Unity's
            // bool conversion of the collider treats a default contact as no hit.
            while (!aiContext.Unit.Contacts.FirstOrDefault(x => Layer.Contains(x.collider.gameObject.layer) && x.collider.GetComponent<IContactHealthReceiverHandler>() != null).collider && !aiContext.Token.IsCancellationRequested)
            {
                await Task.Yield();
            }
            if (!aiContext.Token.IsCancellationRequested)
            {
                ((IHealthTransmitter)this).Damage(aiContext.Unit.Contacts
                                .FirstOrDefault(x => Layer.Contains(x.collider.gameObject.layer) &&  x.collider.GetComponent<IContactHealthReceiverHandler>() != null).collider.gameObject.GetComponent<IContactHealthReceiverHandler>().GetReceiver(aiContext.Unit.Position), Damage, aiContext.Unit.Position);
                aiContext.Unit.SetState(ExplosionAnimationTrigger);
                await Task.Delay(300);   
                IHealthReceiver unit = aiContext.Unit as IHealthReceiver;
                // Set on the outer context, not the copy, so the caller sees that the death
                // behaviour should not start.
                context.CanStartDeathBehaviour = false;
                ((IHealthTransmitter)this).Damage(unit, unit.Health.Current, aiContext.Unit.Position);
            }
        }

        async Task Descent(AiContext aiContext)
        {
            // pos is captured from the enclosing method, so both paths use the axis-adjusted
            // target.
            await Description.Execute(aiContext, (pos, Speed), AnimationState);
        }
    }

	public string Name => "LandingUnitAbility";

	public TeamTag Team { get; }
}
