using System.Collections.Generic;
using Balance;

/// <summary>
/// One tutorial: its steps, run in order; recorded by Id in the profile once finished.
/// </summary>
public class TutorialAsset : IdentifiableBalanceObject
{
    public List<TutorialAction> Actions = new List<TutorialAction>();
}
