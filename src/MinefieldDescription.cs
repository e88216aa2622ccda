/*
 * Holds minefield settings for throwing, spacing, explosions and mines, plus an unlock flag whose
 * setter raises OnUnlock.
 */
using System;
using UnityEngine;


public class MinefieldDescription : AbilityDescription
{
  public event Action OnUnlock = () => { };
  
  [Header("Talents")]
  public TalentParameterTag MineCountParam;
  public TalentParameterTag ExplosionDamageParam;
  public TalentParameterTag ExplosionRadiusParam;
  public AudioClipContext ThrowMine;

  [Header("Mine Field")]
  public int MineSpawnCount = 5;
  public float MineSpawnDelay = 0.3f;
  public float ThrowingMineTime = 2f;
  /// <summary>
  /// The range of vertical distance from the spider, on either side, for each mine's landing point.
  /// </summary>
  public Vector2 MineSpawnDistance = new Vector2(5, 10);
  public float MineSpawnMagnitude = 1;
  public float ExplosionDamage = 10f;
  public float ExplosionRadius = 3f;
  public float ExplosionDelay = 0.25f;

  [Header("Mine")]
  public Mine MinePrefab;
  public float TriggerRadius = 2;
  public LayerMask EnemiesLayer;
  public AudioClipContext Explosive;
  public AudioClipContext Deploy;

  [Header("Cheats")]
  public bool IsActivatedOnStart;

  /// <summary>
  /// NonSerialized, so the unlock state is not saved with the asset; setting true raises OnUnlock
  /// each time, and setting false raises nothing.
  /// </summary>
  [NonSerialized] private bool Unlock;
  public override bool IsUnlocked
  {
    get => Unlock;
    set
    {
      Unlock = value;
      if (value) OnUnlock();
    }
  }
}
