using System.Collections.Generic;
using Balance;

/// <summary>
/// The tutorials of the game, in the order they run, and the standard popup.
/// </summary>
public class TutorialSettings : BalanceObject
{
    public List<TutorialAsset> Tutorials = new List<TutorialAsset>();
    public LocalizedTextMeshProUGUI MessagePrefab;
}
