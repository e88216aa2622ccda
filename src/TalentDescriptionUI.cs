/*
 * Shows the name and description of a talent through localized text fields, using the serialized
 * placeholder keys when the talent is null or destroyed. The panel starts hidden, and the first
 * UpdateText call shows it.
 */
using UnityEngine;

public class TalentDescriptionUI : MonoBehaviour {
    [SerializeField] private LocalizedTextMeshProUGUI NameText;
    [SerializeField] private LocalizedTextMeshProUGUI DescriptionText;
    [SerializeField] private LocalizedTextMeshProUGUI ParametersText;

    [SerializeField] private string EmptyTalentHeader;
    [SerializeField] private string EmptyTalentDescription;

    private bool State;

    #region UnityMethods

    private void Awake() {
        NameText.UpdateRuntime();
        DescriptionText.UpdateRuntime();
        ParametersText.UpdateRuntime();

        SetActive(false);
    }

    #endregion

    #region PublicMethods

    public void UpdateText(TalentDescription talent) {
        //Show
        if (!State) {
            SetActive(true);
        }

        //Update
        if (!talent) {
            // The placeholder fields are used as localization ids, just like the talent's keys.
            NameText.SetId(EmptyTalentHeader);
            DescriptionText.SetId(EmptyTalentDescription);
            return;
        }

        NameText.SetId(talent.NameKey);
        DescriptionText.SetId(talent.DescriptionKey);
    }

    /// <summary>
    /// Toggles the name and description objects only; ParametersText is not shown or hidden here.
    /// </summary>
    public void SetActive(bool state) {
        State = state;

        NameText.gameObject.SetActive(State);
        DescriptionText.gameObject.SetActive(State);
    }

    #endregion
}
