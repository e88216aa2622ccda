/*
 * Base for replicator abilities: Build instantiates the prefab at a position, records it and
 * passes it to OnBuildCompleted, without checking the limit or the cost.
 */
using System.Collections.Generic;
using UnityEngine;


public abstract class ReplicatorEntity : TalentContainer
{
  protected List<GameObject> Replicators = new List<GameObject>();
  public ReplicatorDescription ReplicatorDescription { get; protected set; }
  /// <summary>
  /// Indexed by the number already built, clamped to the last entry: with three cost entries and
  /// five built, the third applies.
  /// </summary>
  public List<ResouceData> NextCost => 
    ReplicatorDescription
      .BuildCosts[Replicators.Count < ReplicatorDescription.BuildCosts.Count ? Replicators.Count : ^1];
  public bool IsUnlocked => AbilityDescription.IsUnlocked;
  public int ReplicatorCount => Replicators.Count;
  public bool CanBuildOneMore => Replicators.Count < ReplicatorLimit;
  public abstract float ReduceCostModifier { get; }
  public abstract int ReplicatorLimit { get; }

  
  public void Build(Vector2 position)
  {
    GameObject newReplicator = GameObject.Instantiate(ReplicatorDescription.Prefab);
    newReplicator.transform.position = position;
    Replicators.Add(newReplicator);
    
    OnBuildCompleted(newReplicator);
  }
  
  public abstract void Tick();
  protected abstract void OnBuildCompleted(GameObject replicator);
}
