/*
 * Runs the options window. The sound and music sliders take effect immediately, while language,
 * resolution and window mode are staged until Apply is pressed. Two copies of one struct hold the
 * baseline settings and the player's staged edits, and the Apply button is enabled only while they
 * differ. Apply pushes the staged copy to the screen, localization and PlayerPrefs. If screen
 * settings changed, it waits on ApplyGraphicsPopup and rolls them back on a false result. Quit and
 * Exit reapply the baseline before CloseWindowAsync runs.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class OptionsWindow : MonoBehaviour {
    [Header("InternalVariables")] [SerializeField] private Toggle PlayInWindowToggle;
    [SerializeField] private ApplyGraphicsPopup ApplyGraphicsPopup;

    [SerializeField] private OptionsResolutionSwitcher ResolutionSwitcher;
    [SerializeField] private OptionsLanguageSwitcher LanguageSwitcher;

    [SerializeField] private Slider SoundSlider;
    [SerializeField] private Slider MusicSlider;

    [SerializeField] private Button QuitButton;
    [SerializeField] private Button ExitButton;
    [SerializeField] private Button ApplyButton;
    [Space]
    [SerializeField] private float secondDelayToApplyGraphic = 15;
    /// <summary>
    /// Lower bound set on both sliders, so neither can reach zero.
    /// </summary>
    private float MinSliderValue = 0.001f;

    /// <summary>
    /// Baseline: the settings as of the last enable or Apply. Exit reapplies these.
    /// </summary>
    private GameOptionsBeforeChanging OptionsBeforeChanging;
    /// <summary>
    /// Starts as a copy of the baseline and collects each staged change.
    /// </summary>
    private GameOptionsBeforeChanging OptionsAfterChanging;

    // ReSharper disable MemberHidesStaticFromOuterClass
    private struct GameOptionsBeforeChanging {
        public string Language;
        public PureResolution Resolution;
        public bool IsWindowMode;

        /// <summary>
        /// Pushes all three settings to localization and the screen, then saves the resolution and
        /// window mode to PlayerPrefs. Window mode is stored inverted: fullscreen is !IsWindowMode,
        /// and the fullscreen pref is 1 when not windowed. The width and height keys are the ones
        /// OptionsResolutionSwitcher.SetDefaultResolution reads back.
        /// </summary>
        public void ApplyOptions() {
            Localization.Language = Language;
            Screen.SetResolution(Resolution.Width, Resolution.Height, !IsWindowMode);
            Screen.fullScreen = !IsWindowMode;
            PlayerPrefs.SetInt(PureResolution.ResolutionHeightKey, Resolution.Height);
            PlayerPrefs.SetInt(PureResolution.ResolutionWidthKey, Resolution.Width);
            PlayerPrefs.SetInt("Screenmanager Fullscreen mode", IsWindowMode ? 0 : 1);
            PlayerPrefs.Save();
        }
    }
    // ReSharper restore All

    #region UnityMethods

    private void OnEnable() {
        SubscribeEvents();

        // Setting the value without notifying stops the loaded volume from being written back
        // through ChangeSoundVolume.
        SoundSlider.SetValueWithoutNotify(AdvancedAudioManager.GetVolume(ChannelType.Sounds, false));
        SoundSlider.minValue = MinSliderValue;

        MusicSlider.SetValueWithoutNotify(AdvancedAudioManager.GetVolume(ChannelType.Music, false));
        MusicSlider.minValue = MinSliderValue;
        // The toggle means windowed, the inverse of Screen.fullScreen. It is set without
        // notifying, so loading it is not staged as a change.
        PlayInWindowToggle.SetIsOnWithoutNotify(!Screen.fullScreen);

        // Runs after subscribing, so any resolution event raised while restaging reaches
        // StageResolution. The copy at the end of StageCurrentSettings then overwrites what that
        // handler staged.
        StageCurrentSettings();
        return;

        void SubscribeEvents() {
            PlayInWindowToggle.onValueChanged.AddListener(StageFullScreenState);
            ResolutionSwitcher.onValueChanged.AddListener(StageResolution);
            LanguageSwitcher.onValueChanged.AddListener(StageLanguage);
            SoundSlider.onValueChanged.AddListener(ChangeSoundVolume);
            MusicSlider.onValueChanged.AddListener(ChangeMusicVolume);
            ApplyButton.onClick.AddListener(Apply);
            ApplyButton.interactable = false;
            QuitButton.onClick.AddListener(Exit);
            ExitButton.onClick.AddListener(Exit);
        }
    }

    #endregion

    #region PrivateMethods

    /// <summary>
    /// With no argument, takes a fresh baseline from the live fullscreen state, the current
    /// language and the switcher's default resolution. Apply passes in the settings it just applied
    /// instead. Both copies end up equal, so nothing counts as changed.
    /// </summary>
    private void StageCurrentSettings(GameOptionsBeforeChanging? options = null) {
        ResolutionSwitcher.SetDefaultResolution();
        OptionsBeforeChanging = options ?? new GameOptionsBeforeChanging {
            IsWindowMode = !Screen.fullScreen,
            Language = Localization.Language,
            Resolution = ResolutionSwitcher.StagedResolution
        };
        OptionsAfterChanging = OptionsBeforeChanging;
    }

    private void OnDisable() {
        PlayInWindowToggle.onValueChanged.RemoveListener(StageFullScreenState);
        ResolutionSwitcher.onValueChanged.RemoveListener(StageResolution);
        LanguageSwitcher.onValueChanged.RemoveListener(StageLanguage);
        SoundSlider.onValueChanged.RemoveListener(ChangeSoundVolume);
        MusicSlider.onValueChanged.RemoveListener(ChangeMusicVolume);
        ApplyButton.onClick.RemoveListener(Apply);
        QuitButton.onClick.RemoveListener(Exit);
        ExitButton.onClick.RemoveListener(Exit);
    }

    /// <summary>
    /// The argument is the toggle value, where true means windowed.
    /// </summary>
    private void StageFullScreenState(bool isWindowMode) {
        OptionsAfterChanging.IsWindowMode = isWindowMode;
        AdvancedAudioManager.PlayButtonUI();
        UpdateApplyButtonInteraction();
    }

    private void StageLanguage(string language) {
        OptionsAfterChanging.Language = language;
        AdvancedAudioManager.PlayButtonUI();
        UpdateApplyButtonInteraction();
    }

    private void StageResolution(PureResolution resolution) {
        OptionsAfterChanging.Resolution = resolution;
        AdvancedAudioManager.PlayButtonUI();
        UpdateApplyButtonInteraction();
    }

    private void ChangeMusicVolume(float value) {
        AdvancedAudioManager.ChangeVolume(ChannelType.Music, value);
    }

    private void ChangeSoundVolume(float value) {
        AdvancedAudioManager.ChangeVolume(ChannelType.Sounds, value);
    }

    private void UpdateApplyButtonInteraction() {
        ApplyButton.interactable = IsOptionsChanged();
    }

    /// <summary>
    /// Because this is async void, the click handler returns at the first await. Exit and Quit stay
    /// disabled until the method ends, so the old baseline cannot be reapplied while the popup is
    /// pending.
    /// </summary>
    private async void Apply() {
        AdvancedAudioManager.PlayButtonUI();
        ExitButton.interactable = false;
        QuitButton.interactable = false;

        // Language is applied here and is kept even if the screen change is rolled back below.
        OptionsAfterChanging.ApplyOptions();

        if (IsGraphicOptionsChanged()) {
            var graphicApplyCompletionSource = ApplyGraphicsPopup.Init(secondDelayToApplyGraphic);
            await Task.WhenAll(new[] {graphicApplyCompletionSource.Task});

            // A false result restores the previous resolution and window mode in the staged copy
            // and in both controls, then applies again. Assigning StagedResolution and isOn raises
            // their change events, which restage those same old values.
            if (!graphicApplyCompletionSource.Task.Result) {
                OptionsAfterChanging.Resolution = OptionsBeforeChanging.Resolution;
                OptionsAfterChanging.IsWindowMode = OptionsBeforeChanging.IsWindowMode;
                ResolutionSwitcher.StagedResolution = OptionsBeforeChanging.Resolution;
                PlayInWindowToggle.isOn = OptionsBeforeChanging.IsWindowMode;
                OptionsAfterChanging.ApplyOptions();
            }
        }

        ExitButton.interactable = true;
        QuitButton.interactable = true;
        // Makes the applied settings the new baseline, so the Apply button turns off and a later
        // Exit keeps them.
        StageCurrentSettings(OptionsAfterChanging);

        UpdateApplyButtonInteraction();
    }

    private void Exit() {
        AdvancedAudioManager.PlayButtonUI();
        // Reapplies the baseline. This undoes staged changes, including a language the language
        // switcher has already made live, and rewrites the PlayerPrefs keys.
        OptionsBeforeChanging.ApplyOptions();
        CloseWindowAsync();
    }

    /// <summary>
    /// A language change alone enables Apply, but only resolution or window mode changes open the
    /// popup.
    /// </summary>
    private bool IsOptionsChanged() {
        return OptionsAfterChanging.Language != OptionsBeforeChanging.Language ||
               IsGraphicOptionsChanged();
    }

    private bool IsGraphicOptionsChanged() {
        return !IsResolutionsEqual(OptionsAfterChanging.Resolution, OptionsBeforeChanging.Resolution) ||
               OptionsAfterChanging.IsWindowMode != OptionsBeforeChanging.IsWindowMode;
    }

    /// <summary>
    /// Compares width and height only, the same fields PureResolution.Equals uses.
    /// </summary>
    private bool IsResolutionsEqual(PureResolution lv, PureResolution rv) {
        return lv.Height == rv.Height && lv.Width == rv.Width;
    }

    /// <summary>
    /// Virtual; this version only saves the audio volumes.
    /// </summary>
    protected virtual void CloseWindowAsync() {
        AdvancedAudioManager.SaveVolumes();
    }

    #endregion
}
