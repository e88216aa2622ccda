/*
 * Holds balance data for enemy waves: the wave list, an enemy-defeated stat, a tier time and
 * wave-defeat distance and time limits.
 */
using System.Collections.Generic;
using Balance;
using UnityEngine;

public class EnemyWaveSettings : BalanceObject
{
    public List<WaveSetting> Waves;
    
    [Header("Stats")]
    public SDK.Stat StatEnemyDefeated;
    public float SecondsForEvolutionTier;
    
    [Space]
    public  float MaxDistanceForEnemiesToDefeatWave;
    public  float TimeForEnemiesToDefeatWave;
}
