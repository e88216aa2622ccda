/*
 * Starts configured waves when the wall changes tier. Start records each wave entry as not yet run
 * and subscribes to the tier change. A change whose from and to descriptions match an entry starts
 * that entry's wave under a shared token and marks the entry as run, unless foes skip waves.
 * OnDestroy unsubscribes and cancels the token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Zenject;

public class WaveTrigger : MonoBehaviour
{
    [Inject]
    private FoeEntity Foe;
    
    [Inject]
    private WorldEntity World;
    
    [SerializeField]
    private WaveData[] Waves;

    [NonSerialized]
    private bool IsSpawned;
    
    [NonSerialized]
    private bool IsReturned;
    
    private CancellationTokenSource Token;
    
    [Serializable]
    private class WaveData
    {
        public TierDescription From;
        public TierDescription To;
        public WaveSetting Wave;
    }
    
    /// <summary>
    /// Keyed by entry reference, so two entries with the same tiers are tracked separately.
    /// </summary>
    private IDictionary<WaveData, bool> WavesDictionary = new Dictionary<WaveData, bool>();
    
    private void Start()
    {
        foreach (var t in Waves)
        {
            WavesDictionary.Add(t, false);
        }
        
        Token = new CancellationTokenSource();
        
        World.Wall.OnChangeTier += OnChangeTier;
    }

    private void OnChangeTier(TierEntity from, TierEntity to)
    {
        if(Foe.SkipWaves)
            return;
        
        for (int i = 0; i < Waves.Length; i++)
        {
            if(Waves[i].From != from.TierDescription || Waves[i].To != to.TierDescription)
                continue;

            if(WavesDictionary[Waves[i]])
                break;
            
            // The wave's task is not awaited, so this handler returns while the wave runs.
            Waves[i].Wave.Wave.Handle(Foe, Token.Token);
            WavesDictionary[Waves[i]] = true;
        }
    }

    private void OnDestroy()
    {
        World.Wall.OnChangeTier -= OnChangeTier;
        
        Token?.Cancel();
    }
}
