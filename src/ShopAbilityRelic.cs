using System.Collections.Generic;
using Balance;

/// <summary>
/// One tier of a shop relic: its dust price, texts and the parameters it grants.
/// </summary>
public class ShopAbilityRelic : BalanceObject
{
    /// <summary>
    /// Dust paid to buy this tier.
    /// </summary>
    public int Cost;
    public LocalizedString Name;
    public LocalizedString Description;
    public List<ShopAbilityRelicParam> Params = new List<ShopAbilityRelicParam>();

    /// <summary>
    /// A tier that is not unlocked by default stays secret until the profile owns its plan relic.
    /// </summary>
    public bool IsUnlockedDefault = true;
    public DraggingRelicDescription PlanRelic;

    /// <summary>
    /// Shows the mechanic text of the first tier in the popup from tier 2 onward.
    /// </summary>
    public bool ShowMechDesc;

    /// <summary>
    /// A disabled tier is shown as not available and cannot be bought.
    /// </summary>
    public bool IsEnable = true;
}
