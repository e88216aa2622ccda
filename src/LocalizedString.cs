using System;

/// <summary>
/// A localization term. Used as a string it gives the term's translation in the current language,
/// or the term itself when it has none.
/// </summary>
[Serializable]
public class LocalizedString
{
    public string Term;

    public static implicit operator string(LocalizedString localizedString)
    {
        if (localizedString == null)
        {
            return null;
        }

        return Localization.GetTranslation(localizedString.Term) ?? localizedString.Term;
    }
}
