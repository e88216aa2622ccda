/*
 * Balance data pairing the replicator construction window with its stat.
 */
using SDK;
using UnityEngine;
using Windows.Core;


public class ReplicatorAbilityDescription : Balance.BalanceObject
{
  public WindowAsset ConstructionWindow;

  [Header("Stats")]
  public Stat StatReplicator;
}
