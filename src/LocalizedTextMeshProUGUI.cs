using TMPro;
using UnityEngine;

/// <summary>
/// Shows the translation of the term Id in the TextMeshProUGUI beside it and shows it again whenever
/// the language changes. A term with no translation is shown as it is; with no term the text is left
/// alone.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedTextMeshProUGUI : MonoBehaviour
{
    [SerializeField] private string Term;

    private TextMeshProUGUI Target;

    /// <summary>
    /// Setting it does not refresh the text; SetId or UpdateRuntime does.
    /// </summary>
    public string Id
    {
        get => Term;
        set => Term = value;
    }

    public TextMeshProUGUI LocalizeTarget
    {
        get
        {
            // Looked up on first use, so other components may refresh this one before its Awake.
            if (Target == null)
            {
                Target = GetComponent<TextMeshProUGUI>();
            }
            return Target;
        }
    }

    private void OnEnable()
    {
        Localization.OnLanguageChanged.AddListener(OnLanguageChanged);
        UpdateRuntime();
    }

    private void OnDisable()
    {
        Localization.OnLanguageChanged.RemoveListener(OnLanguageChanged);
    }

    public void SetId(string term)
    {
        Id = term;
        UpdateRuntime();
    }

    public void UpdateRuntime()
    {
        if (string.IsNullOrEmpty(Id))
        {
            return;
        }

        LocalizeTarget.text = Localization.GetTranslation(Id) ?? Id;
    }

    private void OnLanguageChanged(string language)
    {
        UpdateRuntime();
    }
}
