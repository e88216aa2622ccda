/*
 * Runs its child abilities in a round-robin loop until the token is cancelled or the unit dies.
 * Each child is injected through the factory beforehand.
 */
using System;
using System.Threading.Tasks;
using Balance;
using UnityEngine;
using Zenject;

public class CycleAbility : IUnitAbility
{
    [Sirenix.Serialization.OdinSerialize]
    private IUnitAbility[] Abilities;

    [Inject]
    private void Inject(InjectedCreatingPrefabsFactory factory)
    {
        IUnitAbility[] abilities = Abilities;
        foreach (IUnitAbility value in abilities)
        {
            factory.Inject(value);
        }
    }

    public async Task Execute(AiContext context)
    {
        int index = 0;
        while (!context.Token.IsCancellationRequested && !context.Unit.IsDead)
        {
            Debug.Log(context.Unit.Name + " started " + Abilities[index % Abilities.Length].GetType());
            // The index wraps with modulo, so three children run 0, 1, 2, 0 and so on. Death and
            // cancellation are checked only between children, so a running child finishes first.
            await Abilities[index % Abilities.Length].Execute(context);
            index++;
        }
        Debug.Log(context.Unit.Name + " cycle ability is end executed");
    }
}
