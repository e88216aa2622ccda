/*
 * Runs a unit's configured abilities as its AI. The life cycle runs the ability list while the
 * unit is alive, and the death path runs a separate list. Both lists are injected through the
 * factory when this object is injected. A shared loop waits while the context is paused. It stops
 * on cancellation, on a failing predicate or on a blank unit name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Balance;
using EverydayTools.AI.Unit;
using UnityEngine;
using Zenject;

public class AiBehaviour : BalanceObject
{
	[Sirenix.Serialization.OdinSerialize]
	private List<IUnitAbility> Abilities;
	[SerializeField]
	private bool IsCycle = true;
	[Sirenix.Serialization.OdinSerialize]
	private List<IUnitAbility> OnDeathAbilities;

	[Inject]
	public void Inject(InjectedCreatingPrefabsFactory factory)
	{
		foreach (IUnitAbility item in Abilities)
		{
			factory.Inject(item);
		}
		foreach (IUnitAbility item2 in OnDeathAbilities)
		{
			factory.Inject(item2);
		}
	}
	public async Task LifeCycleExecute(AiContext context)
	{
		await Execute(Abilities, context, () => !context.Unit.IsDead);
	}
	public async Task DeathExecute(AiContext context)
	{
		Vector2 position = context.Unit.Position;
		// Keeps the unit where it died: the position saved before the 50 ms delay is written back
		// before the death abilities start.
		await Task.Delay(50, context.Token);
		context.Unit.Position = position;
		// No predicate is passed here, so with IsCycle set the death list repeats until the token
		// is cancelled or the unit name becomes blank.
		await Execute(OnDeathAbilities, context);
	}
	private async Task Execute(IList<IUnitAbility> abilities, AiContext context, System.Func<bool> predictions = null)
	{
		while (!context.Token.IsCancellationRequested && (predictions == null || predictions()))
		{
			int i = 0;
			while (i < abilities.Count && !context.Token.IsCancellationRequested && (predictions == null || predictions()))
			{
				while (!context.Token.IsCancellationRequested && context.IsPause)
				{
					await Task.Yield();
				}
				// Checked again after the pause wait, because the unit may have died or the token
				// may have been cancelled while paused.
				if ((null != predictions && !predictions()) || context.Token.IsCancellationRequested || string.IsNullOrWhiteSpace(context.Unit.Name))
				{
					break;
				}
				UnityEngine.Debug.Log(context.Unit.Name + " started " + abilities[i].GetType());
				await abilities[i].Execute(context);
				i++;
			}
			// Gives up control once per pass, so an empty list or one whose abilities finish at
			// once does not loop without yielding.
			await Task.Yield();
			// With IsCycle false the list runs a single pass; otherwise it restarts from the first
			// ability.
			if (!IsCycle)
			{
				break;
			}
		}
	}
}
