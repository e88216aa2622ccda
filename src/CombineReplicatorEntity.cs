/*
 * Runs the income side of a replicator that pays the player's wallet. Each completed build appends
 * its own due time to a list. Tick scans that list, paying and rescheduling every entry that has
 * come due, so each replicator pays on its own schedule. Amounts come from the description, scaled
 * by talent-derived modifiers that Inject computes before anything can be built.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using static UnityEngine.Object;


public class CombineReplicatorEntity : ReplicatorEntity
{
  private CombineReplicatorDescription Description;
  private TalentInjector Injector;
  private PlayerWalletEntity Wallet;
  private ResourceSettings ResourceSettings;
  private float CostModifier;
  private float ResourceIncomeModifier;
  private int RareIncomeModifier;
  private int MaxReplicatorModifier;

  /// <summary>
  /// Truncated to int: a base of 5 with a modifier of 1.5 gives 7.5, paid as 7.
  /// </summary>
  private int CommonResourceIncome => (int)(Description.CommonResourceIncome * ResourceIncomeModifier);
  private int RareResourceIncome => (int)((Description.RareResourceIncome + RareIncomeModifier) * ResourceIncomeModifier);
  private float NextIncomeTime => Time.timeSinceLevelLoad + Description.IncomeTime;
  public override float ReduceCostModifier => CostModifier;
  public override int ReplicatorLimit => Description.MaxReplicatorCount + MaxReplicatorModifier;


  [Inject]
  private void Inject(CombineReplicatorDescription description, TalentInjector injector, PlayerWalletEntity wallet, 
    ResourceSettings resourceSettings)
  {
    AbilityDescription = description;
    ReplicatorDescription = description;
    Description = description;
    Injector = injector;
    Wallet = wallet;
    ResourceSettings = resourceSettings;
    
    Description.OnUnlock += Unlock;
    OnParametersChanged();
  }

  public void Unlock()
  {
    Description.OnUnlock -= Unlock;
    Injector.ImplementContainers(this);
  }

  public override void Tick()
  {
    for (int i = 0; i < IncomeTime.Count; i++)
    {
      if (IncomeTime[i] <= Time.timeSinceLevelLoad)
      {
        // Rescheduled from the current time rather than the missed due time, so with a 60-second
        // interval, a tick arriving at 70.4 sets the next payout at 130.4.
        IncomeTime[i] = NextIncomeTime;
        Income();
      }
    }
  }

  private void Income()
  {
    Wallet.Add(ResourceSettings.Common, CommonResourceIncome, Description.Name);

    if (RareResourceIncome > 0)
      Wallet.Add(ResourceSettings.RandomRare, RareResourceIncome, Description.Name);
  }
  
  protected override void OnBuildCompleted(GameObject replicator)
  {
    IncomeTime.Add(NextIncomeTime);
  }
  
  
  protected override void OnParametersChanged()
  {
    ResourceIncomeModifier = ApplyParameter(Description.EfficiencyParam, 1);
    RareIncomeModifier = (int)AccumulateParameter(Description.RareIncomeParam);
    
    MaxReplicatorModifier = (int)AccumulateParameter(Description.QuantityParam);
    CostModifier = ApplyParameter(Description.CostParam, 1);
  }

  /// <summary>
  /// Holds one due time per built replicator, in build order; it is unrelated to
  /// Description.IncomeTime, which is the interval.
  /// </summary>
  private List<float> IncomeTime = new List<float>();
}
