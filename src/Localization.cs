using System.Collections.Generic;
using I2.Loc;
using UnityEngine.Events;

/// <summary>
/// The game's access to I2 Localization: the current language, the languages of the terms source and
/// the translation of a term. OnLanguageChanged is raised with the language whenever I2 relocalizes.
/// </summary>
public static class Localization
{
    public static readonly UnityEvent<string> OnLanguageChanged = new UnityEvent<string>();

    static Localization()
    {
        LocalizationManager.OnLocalizeEvent += () => OnLanguageChanged.Invoke(Language);
    }

    /// <summary>
    /// Setting a language the source does not have leaves the current one.
    /// </summary>
    public static string Language
    {
        get => LocalizationManager.CurrentLanguage;
        set => LocalizationManager.CurrentLanguage = value;
    }

    public static IEnumerable<string> Languages()
    {
        return LocalizationManager.GetAllLanguages();
    }

    /// <summary>
    /// The term's text in the current language; null when the term is missing or untranslated.
    /// </summary>
    public static string GetTranslation(string term)
    {
        return LocalizationManager.GetTranslation(term);
    }
}
