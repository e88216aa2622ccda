/*
 * Groups a serialized list of talent icons for one tier, addresses them by 1-based numbers, and
 * forwards setup, path display and availability refreshes to them.
 */
using System;

using System.Collections.Generic;

using UnityEngine;



public class TalentTierUI : MonoBehaviour

{

    [SerializeField] private List<TalentIconUI> Icons;



    public IReadOnlyList<TalentIconUI> ReadOnlyIcons => Icons;



    public void SetTalent(TalentDescription talent, int iconNumber, bool isBought, Action<TalentIconUI> onTalentSelectedCallback)

    {

        // iconNumber is 1-based, so 1 addresses the first icon.
        Icons[iconNumber - 1].SetTalent(talent, isBought, onTalentSelectedCallback);

    }



    public void ShowPath(Vector2Int talentPosFrom, Vector2Int talentPosTo)

    {

        var offset = talentPosTo - talentPosFrom;



        // The path is drawn on the source icon from the offset to the target, e.g. from (2, 1) to
        // (3, 2) the offset is (1, 1), which is Index 1 at depth 1.
        Icons[talentPosFrom.x - 1].ShowPath(offset);

    }



    public void TryUpdateAvailability(TalentDescription talent)

    {

        for (int i = 0; i < Icons.Count; i++)

        {

            if (Icons[i].Talent == talent)

            {

                Icons[i].UpdateAvailability(true);

            }

        }

    }



    public void DisabledUpdateAvailability()

    {

        for (int i = 0; i < Icons.Count; i++)

        {

            // Only slots without a talent are forced unavailable.
            if (!Icons[i].Talent)

            {

                Icons[i].UpdateAvailability(false);

            }

        }

    }



    public bool HasTalentIcon(TalentIconUI talentIcon) => Icons.Contains(talentIcon);

}
