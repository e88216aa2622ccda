/*
 * Wave action that picks one entry of Actions at random and awaits it.
 */
using System.Threading;
using System.Threading.Tasks;
using Sirenix.Serialization;
using UnityEngine;

namespace Actions.Waves.Logic
{
    public class Or : IWaveAction
    {
        // настройки группы волн
        public System.Collections.Generic.List<IWaveAction> Actions;

        public async Task Handle(FoeEntity foeEntity, CancellationToken token)
        {
            // The int overload of Random.Range excludes the upper bound, so with 3 actions the
            // index is 0, 1 or 2.
            await Actions[Random.Range(0, Actions.Count)].Handle(foeEntity, token);
        }
    }
}
