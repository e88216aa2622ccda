/*
 * Heals the spider on a timer for each built replicator. Every completed build appends its own due
 * time, and Tick heals and reschedules each entry that has come due, so replicators repair
 * independently. Each heal goes to the spider's health as a change whose source is this entity,
 * and it needs the spider already set through SetSpider.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;


public class RepairReplicatorEntity : ReplicatorEntity, IHealthTransmitter, IDependenceOnSpider
{
  private RepairReplicatorDescription Description;
  private TalentInjector Injector;
  private SpiderEntity Spider;
  private float CostModifier;
  private float RepairEfficiency;
  private int MaxReplicatorModifier;
  
  private float NextRepairTime => Time.timeSinceLevelLoad + Description.RepairDelay;
  public override float ReduceCostModifier => CostModifier;
  public override int ReplicatorLimit => Description.MaxReplicatorCount + MaxReplicatorModifier;
  string IHealthTransmitter.Name => (string)Description.Name;
  TeamTag IHealthTransmitter.Team => null;


  [Inject]
  private void Inject(RepairReplicatorDescription description, TalentInjector injector)
  {
    AbilityDescription = description;
    ReplicatorDescription = description;
    Description = description;
    Injector = injector;
    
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
    for (int i = 0; i < RepairTime.Count; i++)
    {
      if (RepairTime[i] <= Time.timeSinceLevelLoad)
      {
        // Rescheduled from the current time, so a late tick pushes back every later repair of that
        // replicator.
        RepairTime[i] = NextRepairTime;
        Repair();
      }
    }
  }

  private void Repair()
  {
    // The base value is multiplied by the efficiency derived from a base of 1: a value of 5 with
    // efficiency 1.2 heals 6.
    HealthChangeContext change = new HealthChangeContext(this, Spider, Description.RepairValue * RepairEfficiency, Spider.Position);
    Spider.HealthInternal.Change(change);
  }
  
  protected override void OnBuildCompleted(GameObject replicator)
  {
    RepairTime.Add(NextRepairTime);
  }
  
  
  protected override void OnParametersChanged()
  {
    RepairEfficiency = ApplyParameter(Description.EfficiencyParam, 1);
    
    MaxReplicatorModifier = (int)AccumulateParameter(Description.QuantityParam);
    CostModifier = ApplyParameter(Description.CostParam, 1);
  }
  
  void IDependenceOnSpider.SetSpider(SpiderEntity spider) => Spider = spider;

  private List<float> RepairTime = new List<float>();
}
