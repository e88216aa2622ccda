/*
 * Tracks progress through the talent tree: which branches are open, which talents count as bought,
 * and which secret talents a scheme has revealed. Talents reach the registered containers through
 * SetTalent. Non-consumable talents bought this way then unlock further talents, which
 * IsTalentAvailable checks. Construction opens every branch whose Status is set and marks the
 * talents at row y == 0 in each branch as bought.
 */
using Zenject;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TalentInjector
{
	public event Action<TalentDescription> OnTalentBought;

	private TalentTreeDescription TalentTree;
	private List<ITalentContainer> TalentContainers = new List<ITalentContainer>();
	private List<TalentDescription> BoughtTalents = new List<TalentDescription>();
	private List<TalentDescription> SchemedTalents = new List<TalentDescription>();
	private List<TalentDescription> SchemedCandidateTalents = new List<TalentDescription>();
	private List<BranchDescription> AvailibleBranches = new List<BranchDescription>();
	public List<BranchDescription> Branches => AvailibleBranches;

	[Inject]
	public TalentInjector(TalentTreeDescription talentTreeDescription)
	{
		TalentTree = talentTreeDescription;
		InitBranches();
	}

	private void InitBranches()
	{
		for (int i = 0; i < TalentTree.Branches.Count; i++)
		{
			if (TalentTree.Branches[i].Status)
			{
				OpenBranch(TalentTree.Branches[i]);
			}
		}
		InitBoughtTalents();
	}

	private void InitBoughtTalents()
	{
		for (int i = 0; i < Branches.Count; i++)
		{
			OpenFirstTalent(Branches[i].Talents);
		}
    }

	public void OpenBranch(BranchDescription branch)
	{
		// Opening a branch that is already open does nothing, so its first talents are not added
		// again.
		if (AvailibleBranches.Contains(branch) == false)
		{
			AvailibleBranches.Add(branch);
			OpenFirstTalent(branch.Talents);
		}
	}

	/// <summary>
	/// Picks a random secret talent from the open branches that has not been schemed yet, grants it
	/// through SetTalent and returns its branch. With no candidates, both the result and
	/// choisenTalent are null. A talent recorded in SchemedTalents is left out when the next call
	/// rebuilds the candidate list, so each secret talent is drawn at most once.
	/// </summary>
	public BranchDescription ApplyScheme(out TalentDescription choisenTalent)
	{
		SchemedCandidateTalents.Clear();
		for (int i = 0; i < AvailibleBranches.Count; i++)
		{
			for (int j = 0; j < AvailibleBranches[i].Talents.Count; j++)
			{
				TalentDescription candidateTalent = AvailibleBranches[i].Talents[j].Talent;
                if (candidateTalent.IsSecret == true && SchemedTalents.Contains(candidateTalent) == false)
                {
                    SchemedCandidateTalents.Add(candidateTalent);
                }
            }
		}

		if (SchemedCandidateTalents.Count > 0)
		{
			int randomTalent = UnityEngine.Random.Range(0, SchemedCandidateTalents.Count);
			choisenTalent = SchemedCandidateTalents[randomTalent];
			SchemedTalents.Add(choisenTalent);
			SetTalent(choisenTalent);
			
			for (int i = 0; i < AvailibleBranches.Count; i++)
			{
				if (AvailibleBranches[i].Contains(choisenTalent))
				{
					return AvailibleBranches[i];
				}
			}
		}

		choisenTalent = null;
		return null;
	}

	public bool HasSchemeForTalent(TalentDescription talent)
	{
		return SchemedTalents.Contains(talent);
	}

	/// <summary>
	/// Every container that lists the talent receives it, and OnTalentBought fires once per such
	/// container. A talent that no container lists is not recorded at all. Consumable talents are
	/// never stored as bought, so they unlock nothing in IsTalentAvailable.
	/// </summary>
	public void SetTalent(TalentDescription talent)
	{
		for (int i = 0; i < TalentContainers.Count; i++)
		{
			if (TalentContainers[i].Talents.Contains(talent))
			{
				TalentContainers[i].SetTalent(talent);

				if (talent.IsConsumable == false)
				{
					BoughtTalents.Add(talent);
				}

				OnTalentBought?.Invoke(talent);
			}
		}
	}

	public bool IsTalentBought(TalentDescription talent)
	{
		for (int i = 0; i < BoughtTalents.Count; i++)
		{
			if (BoughtTalents[i] == talent)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Containers that are already registered are skipped, so each one receives a talent once per
	/// SetTalent.
	/// </summary>
	public void ImplementContainers(params ITalentContainer[] containers)
	{
		for (int i = 0; i < containers.Length; i++)
		{
			if (TalentContainers.Contains(containers[i]) == false)
			{
				TalentContainers.Add(containers[i]);
			}
		}
	}

	public void RemoveContainers(ITalentContainer[] containers)
	{
		for (int i = 0; i < containers.Length; i++)
		{
			TalentContainers.Remove(containers[i]);
		}
	}

	/// <summary>
	/// A talent that is not locked is always available. Otherwise the first bought talent whose
	/// tree data lists it decides the result, and a secret talent also needs a scheme.
	/// </summary>
	public bool IsTalentAvailable(TalentDescription talent)
	{
		if (talent.IsLocked == false)
		{
			return true;
		}

		for (int i = 0; i < BoughtTalents.Count; i++)
		{
			if (TalentTree.GetTalentData(BoughtTalents[i]).Unlocks.Contains(talent))
			{
                return talent.IsSecret == false || SchemedTalents.Contains(talent);
            }
		}

		return false;
	}

	/// <summary>
	/// Talents at row y == 0 count as bought without a purchase, so they can unlock the next rows
	/// from the start.
	/// </summary>
	private void OpenFirstTalent(List<TalentData> talents)
	{
		for (int i = 0; i < talents.Count; i++)
		{
			if (talents[i].Position.y == 0)
			{
				BoughtTalents.Add(talents[i].Talent);
			}
		}
	}
}
