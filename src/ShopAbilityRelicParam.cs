using System;

/// <summary>
/// A parameter granted by a relic tier, optionally listed in the shop popup.
/// </summary>
[Serializable]
public class ShopAbilityRelicParam
{
    public ParamData Param;
    public bool IsShowingPopup = true;
}
