using Balance;

/// <summary>
/// Project-wide font settings asset.
/// </summary>
public class FontSettings : BalanceObject
{
}
