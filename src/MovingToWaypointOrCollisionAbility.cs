/*
 * Moves the unit toward a waypoint until it arrives or touches a collider on the configured layer,
 * whichever comes first. Both tasks share a linked token, which is cancelled after the first one
 * finishes to stop the other.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Balance;
using Helpers;
using UnityEngine;

[Serializable]
public class MovingToWaypointOrCollisionAbility : IUnitAbility
{
	[SerializeField]
	private LayerMask CollisionObjectLayer;
	[SerializeField]
	private WaypointData Waypoint;
	[SerializeField]
	private UnitAbilityDescriptionBase<Vector2> Description;
	[SerializeField]
	private string AnimationTrigger = "Walk";
    public async Task Execute(AiContext context)
    {
        var linkedCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(context.Token);
        var newContext = new AiContext() { Description = context.Description, FoeEntity = context.FoeEntity, Token = linkedCancellationToken.Token, Unit = context.Unit };
        // The move gets the copied context, so cancelling the linked token does not reach the
        // caller's token.
        await Task.WhenAny(Descent(), OnCollision());
        linkedCancellationToken.Cancel();


        async Task OnCollision()
        {
            // Polls on each yield. A contact on the layer ends the wait, and the loop also exits
            // once the linked token is cancelled.
            while (!context.Unit.Contacts.FirstOrDefault(x => CollisionObjectLayer.Contains(x.collider.gameObject.layer)).collider && !newContext.Token.IsCancellationRequested)
            {
                await Task.Yield();
            }
        }

        async Task Descent()
        {
            await Description.Execute(newContext, context.GetWaypointPosition(Waypoint), AnimationTrigger);
        }
    }
}
