/*
 * Sets the unit's state from the Trigger string one frame after execution begins.
 */
using System;
using System.Threading.Tasks;

[Serializable]
public class AnimationChangeAbility : IUnitAbility 
{
    public string Trigger;
    
    public async Task Execute(AiContext context)
    {
        await Task.Yield();
        context.Unit.SetState(Trigger);
    }
}
