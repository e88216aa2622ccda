/*
 * Configures a healing replicator: talent parameter tags, the delay between repairs in seconds,
 * and the base heal amount.
 */
using UnityEngine;


public class RepairReplicatorDescription : ReplicatorDescription
{
  [Header("Parameters")]
  public TalentParameterTag QuantityParam;
  public TalentParameterTag CostParam;
  public TalentParameterTag EfficiencyParam;

  [Header("Repair Replicator")]
  public float RepairDelay = 30f;
  public float RepairValue = 5;
}
