/*
 * Holds import references for talents, relic and branch icons, resource descriptions and room size
 * tags. Resource descriptions can be looked up by index or by asset name; when nothing matches, an
 * error is logged and null is returned.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

public class ImportSettings : Balance.BalanceObject
{
    private const string BranchIcon = "BranchIcon_";

    public TalentTreeDescription TalentTreeDescription;
    public Sprite TalentIcons;
    public Sprite ShopRelicIcon;
    public Sprite TalentLockIcon;
    public Sprite BranchIcons;
    public List<DraggingResourceDescription> SkillResourceInfo;
    /// <summary>
    /// Odin serialization is used because Unity's own serializer does not store dictionaries.
    /// </summary>
    [OdinSerialize]
    public Dictionary<BranchDescription, AbilityDescription> BranchAbilityInfo;

    [Header("Tier")]
    public RoomSizeTag RoomSizeShort;
    public RoomSizeTag RoomSizeMedium;
    public RoomSizeTag RoomSizeLarge;
    
    [Header("BluePrint")]
    public DraggingRelicDescription BluePrintPrefab;

    public DraggingResourceDescription GetResourceTag(int index)
    {
        // Only the upper bound is checked, so the index must also be non-negative.
        if(index < SkillResourceInfo.Count)
            return SkillResourceInfo[index];
        
        Log.e($"Has no index {index} into SkillResourceInfo");

        return null;
    }
    
    public DraggingResourceDescription GetResourceTag(string resourceName)
    {
        // Scans linearly by the asset's name and returns the first match.
        for (int i = 0; i < SkillResourceInfo.Count; i++)
        {
            if(SkillResourceInfo[i].name == resourceName)
                return SkillResourceInfo[i];
        }
        
        Log.e($"Has no {resourceName} into SkillResourceInfo");

        return null;
    }

    public Sprite GetBranchIconByName(string name)
    {
       return null;
    }
    
    public Sprite GetShopRelicSprite(string name)
    {
        return ShopRelicIcon;
    }
}
