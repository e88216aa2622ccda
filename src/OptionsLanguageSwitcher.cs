/*
 * Lets the player step forward or back through the languages that Localization.Languages returns,
 * and shows the current language as a localized label. While the component is enabled, the label
 * follows every Localization.OnLanguageChanged event, whatever the source. Each button press
 * writes Localization.Language directly, so the change is live at once, and then raises
 * onValueChanged with the new language.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OptionsLanguageSwitcher : MonoBehaviour {
    [SerializeField] private Button LeftButton;
    [SerializeField] private Button RightButton;

    [SerializeField] private LocalizedTextMeshProUGUI Text;

    /// <summary>
    /// Copied from Localization.Languages on every enable; its order is the cycling order.
    /// </summary>
    private List<string> languages;

    public UnityEvent<string> onValueChanged;

    #region UnityMethods

    private void OnEnable() {
        UpdateLanguageView(Localization.Language);

        Localization.OnLanguageChanged.AddListener(UpdateLanguageView);

        languages = Localization.Languages().ToList();

        LeftButton.onClick.AddListener(SwitchLanguageToPrev);
        RightButton.onClick.AddListener(SwitchLanguageToNext);
    }

    private void OnDisable() {
        Localization.OnLanguageChanged.RemoveListener(UpdateLanguageView);

        LeftButton.onClick.RemoveListener(SwitchLanguageToPrev);
        RightButton.onClick.RemoveListener(SwitchLanguageToNext);
    }

    #endregion

    #region PrivateMethods

    private void UpdateLanguageView(string language) {
        // The label key is built from the language name; for example, "English" gives
        // "UI/Language_English".
        Text.Id = "UI/Language_" + language;
        if (string.IsNullOrEmpty(Text.Id)) {
            Log.e("INCORRECT LANGUAGE");
            Text.Id = "UI/Language_English";
        }

        Text.UpdateRuntime();
    }

    private void SwitchLanguageToNext() {
        // Wraps from the last entry to the first: with three languages, index 2 goes to 0, and
        // index 0 goes to 1.
        var index = languages.IndexOf(Localization.Language);
        Localization.Language = index == languages.Count - 1
            ? languages[0]
            : languages[++index];

        onValueChanged?.Invoke(Localization.Language);
    }

    private void SwitchLanguageToPrev() {
        // Wraps from the first entry to the last: with three languages, index 0 goes to 2.
        var index = languages.IndexOf(Localization.Language);
        Localization.Language = index == 0
            ? languages[languages.Count - 1]
            : languages[--index];

        onValueChanged?.Invoke(Localization.Language);
    }

    #endregion
}
