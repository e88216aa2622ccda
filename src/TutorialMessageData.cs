using System;

/// <summary>
/// The parameters of the standard tutorial popup.
/// </summary>
[Serializable]
public class TutorialMessageData
{
    public string Term;
}
