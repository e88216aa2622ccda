/*
 * Waits by handing the configured time to a description that takes a float, with no animation
 * trigger.
 */
using System.Threading.Tasks;
using Sirenix.Serialization;

public class WaitingUnitAbility : IUnitAbility
{
    [OdinSerialize]
    private float Time;
    [OdinSerialize]
    private UnitAbilityDescriptionBase<float> TimeDescription;

    public async Task Execute(AiContext context)
    {
        await TimeDescription.Execute(context, Time, "");
    }
}
