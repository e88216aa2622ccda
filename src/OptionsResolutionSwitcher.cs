/*
 * Lets the player step through the screen sizes a ResolutionsModel offers. The chosen size is kept
 * as a staged value that is shown in a text label but never applied to the screen here. Awake
 * copies the model's list, drops any 0x0 entry, and adds listeners to the arrow buttons only if
 * more than one size remains. Setting StagedResolution raises onValueChanged and refreshes the
 * label. SetDefaultResolution restages the saved or current screen size and runs on every enable
 * and disable.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OptionsResolutionSwitcher : MonoBehaviour {
    [SerializeField] private Button LeftButton;
    [SerializeField] private Button RightButton;

    [SerializeField] private TextMeshProUGUI Text;

    [SerializeField] private ResolutionsModel ResolutionsModel;

    private List<PureResolution> Resolutions;

    private PureResolution InternalStagedResolution;

    public UnityEvent<PureResolution> onValueChanged;

    /// <summary>
    /// Every assignment raises onValueChanged, even when the value is unchanged, so listeners
    /// receive repeated values too.
    /// </summary>
    public PureResolution StagedResolution {
        get => InternalStagedResolution;
        set {
            InternalStagedResolution = value;
            onValueChanged?.Invoke(InternalStagedResolution);
            ShowResolution();
        }
    }


    #region UnityMethods

    private void Awake() {
        Resolutions = new List<PureResolution>(ResolutionsModel.AvailableResolutions);

        // Finds a 0x0 entry and removes it, so that size can never be stepped to.
        var idxDefaultResolution =
            Resolutions.IndexOf(x => x.Height == 0 &&
                                     x.Width == 0);
        if (idxDefaultResolution >= 0)
            Resolutions.RemoveAt(idxDefaultResolution);

        // With one or no sizes left, the buttons get no listeners and clicking them does nothing.
        if (Resolutions.Count > 1) {
            LeftButton.onClick.AddListener(SwitchResolutionToPrev);
            RightButton.onClick.AddListener(SwitchResolutionToNext);
        }
    }

    private void Start() {
    }

    private void OnEnable() {
        SetDefaultResolution();
        ShowResolution();
    }

    private void OnDisable() {
        SetDefaultResolution();
        ShowResolution();
    }

    private void OnDestroy() {
        LeftButton.onClick.RemoveListener(SwitchResolutionToPrev);
        RightButton.onClick.RemoveListener(SwitchResolutionToNext);
    }

    #endregion

    #region PrivateMethods


    /// <summary>
    /// View
    /// </summary>
    private void ShowResolution() {
        Text.text = $"{InternalStagedResolution.Width}x{InternalStagedResolution.Height}";
    }

    private void SwitchResolutionToPrev() {
        // A staged size that is not in the list gives -1, which steps to the first entry.
        var index = Resolutions.IndexOf(InternalStagedResolution);
        StagedResolution = index == 0
            ? Resolutions[Resolutions.Count - 1]
            : Resolutions[Math.Max(--index, 0)];
    }

    private void SwitchResolutionToNext() {
        var index = Resolutions.IndexOf(InternalStagedResolution);
        // Wraps from the last entry to the first. A staged size that is not in the list gives -1,
        // and ++index then selects entry 0.
        StagedResolution = index == (Resolutions.Count - 1)
            ? Resolutions[0]
            : Resolutions[++index];
    }

    #endregion

    #region PublicMethods

    /// <summary>
    /// Stages the size saved under the PlayerPrefs width and height keys. Only the width key is
    /// checked, and a missing height reads as 0. A missing width key, or any saved dimension that
    /// is not positive, falls back to the screen size fitted to 16:9. Only the fallback goes
    /// through StagedResolution and raises onValueChanged; the saved path writes the field
    /// silently, which is why OnEnable and OnDisable call ShowResolution afterwards.
    /// </summary>
    public void SetDefaultResolution() {
        void SetFitRatioResolution() {
            SetResolution(Screen.width, Screen.height);
            // Example: a 1920x1200 screen is not 16:9, and its width is not less than its height,
            // so the width becomes (int)(1200 * 16 / 9) = 2133, giving 2133x1200.
            StagedResolution = InternalStagedResolution.Fit();
        }

        if (PlayerPrefs.HasKey(PureResolution.ResolutionWidthKey)) {
            SetResolution(PlayerPrefs.GetInt(PureResolution.ResolutionWidthKey), PlayerPrefs.GetInt(PureResolution.ResolutionHeightKey));
            if (InternalStagedResolution.Height <= 0 || InternalStagedResolution.Width <= 0) {
                SetFitRatioResolution();
            }

            return;
        }

        SetFitRatioResolution();
    }

    /// <summary>
    /// Writes the struct field in place, with no event and no label refresh.
    /// </summary>
    private void SetResolution(int width, int height) {
        InternalStagedResolution.Height = height;
        InternalStagedResolution.Width = width;
    }

    #endregion
}
