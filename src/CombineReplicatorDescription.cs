/*
 * Configures a timed-income replicator: talent parameter tags, base common and rare resource
 * amounts, and the payout interval in seconds.
 */
using UnityEngine;


public class CombineReplicatorDescription : ReplicatorDescription
{
  [Header("Parameters")]
  public TalentParameterTag QuantityParam;
  public TalentParameterTag CostParam;
  public TalentParameterTag EfficiencyParam;
  public TalentParameterTag RareIncomeParam;
  
  public int RareResourceIncome;

  [Header("Combine Replicator")]
  public float IncomeTime = 60;
  public int CommonResourceIncome = 5;
}
