/*
 * Base balance asset for an ability, holding its talent branch, its talent list and an overridable
 * unlock flag.
 */
using Balance;
using UnityEngine;

public abstract class AbilityDescription : BalanceObject
{
    [Header("Talents")] 
    public BranchDescription TalentBranch;
    
    public System.Collections.Generic.List<TalentDescription> Talents;

    public virtual bool IsUnlocked { get; set; }
}
