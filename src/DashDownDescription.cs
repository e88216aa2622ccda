using Balance;

/// <summary>
/// Balance data for a spider dash relic. One asset is bound with the id "Down" and one with "Up";
/// the distance and cooldown come from the relic's owned tiers.
/// </summary>
public class DashDownDescription : BalanceObject
{
    public ShopRelicElement Relic;

    public string Id => Relic.Id;

    public TalentParameterTag CooldownTag;
    public TalentParameterTag DistanceTag;

    /// <summary>
    /// Units per second the spider travels during the dash.
    /// </summary>
    public float Speed = 20f;
}
