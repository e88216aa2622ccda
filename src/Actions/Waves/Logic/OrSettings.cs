/*
 * Wave action that picks one WaveSetting at random and awaits its Wave. It does nothing when
 * Settings is null or empty.
 */
using System.Threading;
using System.Threading.Tasks;
using Sirenix.Serialization;
using UnityEngine;

namespace Actions.Waves.Logic
{
    public class OrSettings : IWaveAction
    {
        // настройки группы настроек волн
        public System.Collections.Generic.List<WaveSetting> Settings;

        public async Task Handle(FoeEntity foeEntity, CancellationToken token)
        {
            var settings = Settings;
            // Random.Range(0, 0) returns 0, so without this guard an empty list would be indexed
            // at 0 and throw.
            if (settings != null && settings.Count > 0)
            {
                await Settings[Random.Range(0, Settings.Count)].Wave.Handle(foeEntity, token);
            }
        }
    }
}
