/*
 * Relic definition split into tiers, where the runtime tier count decides which tier is current
 * and which can be bought next, with a value lookup that reads either the current tier or the sum
 * of all bought tiers.
 */
using System;
using System.Collections.Generic;
using Balance;
using UnityEngine;

public class ShopRelicElement : IdentifiableBalanceObject
{
    [Header("Sounds")]
    public AudioClipContext   BuySound;
    public LocalizedString    DescriptionTerm;
    [Header("UI")]
    public Sprite             EnableRelicSprite;
    public Sprite             DisableRelicSprite;
    public string             InputKey;
    [Space]
    public bool               IsInSpider;
    public bool               IsSumValue = true;
    public List<ShopAbilityRelic> Tiers = new List<ShopAbilityRelic>();
    [NonSerialized]
    public int CurrentTier;

    public ShopAbilityRelic CurrentAbility
    {
        get
        {
            // Example with three tiers: tier 2 gives Tiers[1] as current and Tiers[2] as next;
            // tier 3 has no next.
            if (CurrentTier <= 0)
            {
                return null;
            }
            return Tiers[CurrentTier - 1];
        }
    }

    public ShopAbilityRelic NextAbility
    {
        get
        {
            if (CurrentTier >= Tiers.Count)
            {
                return null;
            }
            return Tiers[CurrentTier];
        }
    }

    public float GetValue(TalentParameterTag tag)
    {
        if (!CurrentAbility)
        {
            return 0;
        }

        if (!IsSumValue)
        {
            return FindValue(CurrentAbility, tag);
        }

        // Summing mode adds the tag's value from each bought tier: values 5 and 3 at tier 2 give
        // 8.
        var sum = 0f;
        for (var i = 0; i < CurrentTier; i++)
        {
            sum += FindValue(Tiers[i], tag);
        }

        return sum;
    }

    private float FindValue(ShopAbilityRelic relic, TalentParameterTag tag)
    {
        if (!relic)
        {
            return 0;
        }

        for (var i = 0; i < relic.Params.Count; i++)
        {
            if (relic.Params[i].Param.Parameter == tag)
            {
                return relic.Params[i].Param.Value;
            }
        }

        return 0;
    }
}
