/*
 * Balance asset for one talent branch, holding its status, icon, name and positioned talent
 * entries. Contains does a linear search by reference.
 */
using System.Collections.Generic;
using Balance;
using UnityEngine;

public class BranchDescription : BalanceObject
{
    public bool Status = false;
    public Sprite BranchIcon;
    public LocalizedString BranchName;
    
    [Space]
    public List<TalentData> Talents;
    
    
    public bool Contains(TalentDescription talent)
    {
        for (int i = 0; i < Talents.Count; i++)
        {
            if (Talents[i].Talent == talent) return true;
        }

        return false;
    }
}
