/*
 * Shared replicator settings: display name and icon, prefab, per-build costs, count limit, build
 * sound, and an unlock flag that raises OnUnlock when set to true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ReplicatorDescription : AbilityDescription
{
  public event Action OnUnlock = () => { };
  
  [Header("UI")]
  public LocalizedString Name;
  public Sprite Icon;
  
  [Header("Common")]
  public GameObject Prefab;
  public List<List<ResouceData>> BuildCosts;
  public int MaxReplicatorCount;
  
  [Header("Sounds")] 
  public AudioClipContext BuildingSound;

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
