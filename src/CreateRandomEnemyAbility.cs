/*
 * Spawns a random enemy from a configured collection by passing it, with an animation trigger, to
 * an injected creation description.
 */
using System.Threading.Tasks;
using Balance;
using EverydayTools.AI.Unit;
using Helpers;
using Zenject;

public class CreateRandomEnemyAbility : IUnitAbility
{
	[Sirenix.Serialization.OdinSerialize]
	private UnitAbilityDescriptionBase<EnemyDescription> Description;
	[Sirenix.Serialization.OdinSerialize]
	private EnemyDescription[] EnemiesCollection;
	[Sirenix.Serialization.OdinSerialize]
	private string AnimationTrigger = "Landing";

	[Inject]
	private void Inject(InjectedCreatingPrefabsFactory factory)
	{
		factory.Inject(Description);
	}
	public async Task Execute(AiContext context)
	{
		await Description.Execute(context, EnemiesCollection.Random(), AnimationTrigger);
	}
}
