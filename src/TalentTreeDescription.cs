/*
 * Balance asset listing talent branches.
 */
using System.Collections.Generic;
using Balance;
using UnityEngine;

public class TalentTreeDescription : BalanceObject
{
    public List<BranchDescription> Branches;

    /// <summary>
    /// Scans the branches in order and returns the first entry whose talent matches by reference;
    /// when none matches, it logs an error and returns null.
    /// </summary>
    public TalentData GetTalentData(TalentDescription talent)
    {
        for (int i = 0; i < Branches.Count; i++)
        {
            for (int j = 0; j < Branches[i].Talents.Count; j++)
            {
                if (Branches[i].Talents[j].Talent == talent)
                    return Branches[i].Talents[j];
            }
        }
        
        Log.e($"Has no {talent} into Talent Tree");
        return null;
    }
}
