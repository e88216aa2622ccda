/*
 * Drives the booted game through simulated input and button clicks to check player input events
 * and locks, SDK stats and achievements, profile saves, options, key rebinding, input hints and
 * localisation. Every test starts with GameStart.Boot, and several boot into a new temporary save
 * folder, call Application.Quit, then boot again on the same folder to see what was kept. The
 * helpers press and release controls, click buttons by invoking onClick, and find components by
 * GameObject name, with an Engine.Step after each action so the game handles it in a frame. Most
 * tests end by checking that Engine.Exceptions is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Windows.Core;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// Player input, profiles and saves, options, key bindings, input hints, localisation, the SDK.
/// </summary>
public class InputTests
{
    [Fact]
    public void PressedControlsRaiseTheirGameEventsAndANamedLockHoldsOneUntilUnlocked()
    {
        var input = GameStart.Boot().Resolve<PlayerInputSystemHandler>();
        var events = new List<string>();
        var aim = Vector2.zero;
        // Zero vectors are skipped, so only non-zero moves are recorded, as "move" plus the x
        // component.
        input.OnInput += v => { if (v != Vector2.zero) events.Add("move " + v.x); };
        input.OnAimInput += v => aim = v;
        input.OnShootStart += () => events.Add("shoot");
        input.OnInteract += () => events.Add("interact");
        input.OnSwitchTurret += d => events.Add("switch " + d);
        input.OnRelicInput += n => events.Add("relic " + n);
        input.OnAbilityShot += n => events.Add("ability " + n);

        // The expected events follow this tap order: d gives move 1, the left button shoot, e
        // interact, x switch 1, z switch -1, leftShift relic 0, and 1 and 4 the abilities 1 and 4.
        Tap("d", "<Mouse>/leftButton", "e", "x", "z", "leftShift", "1", "4");
        // The pointer is set after the taps, and the single step that follows has to carry this
        // screen position into OnAimInput unchanged.
        InputSystem.SetValue("<Mouse>/position", new Vector2(300, 200));
        Engine.Step();
        Assert.Equal(new[] { "move 1", "shoot", "interact", "switch 1", "switch -1", "relic 0", "ability 1", "ability 4" }, events);
        Assert.Equal(new Vector2(300, 200), aim);

        events.Clear();
        // While the name is locked, x raises nothing but z still gives switch -1; after the unlock
        // x gives switch 1 again, hence the two expected events.
        input.LockByName("Turret_SwitchNext");
        Tap("x", "z");
        input.UnlockByName("Turret_SwitchNext");
        Tap("x");
        Assert.Equal(new[] { "switch -1", "switch 1" }, events);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EmptySdkKeepsStatsInPlayerPrefsAndSetsAnAchievementOnlyOnceAllItsConditionsAreMet()
    {
        var folder = NewFolder();
        var profile = CreateChosenProfile(GameStart.Boot(folder), "Ann");
        var settings = SdkController.AchievementSetting;
        var storyTeller = settings.Achievements.Single(a => a.name.EndsWith("StoryTeller"));
        var bossSlayer = settings.Achievements.Single(a => a.name.EndsWith("BossSlayer"));
        var enemies = settings.Stats.Single(s => s.name.EndsWith("StatEnemyDefeated"));
        var boss = settings.Stats.Single(s => s.name.EndsWith("StatBossDefeated"));

        profile.AddLastNoteKey("Note1");
        profile.AddLastNoteKey("Note2");
        // Note2 is added twice, yet StoryTeller stays locked until a third distinct key arrives,
        // so the duplicate is not counted.
        profile.AddLastNoteKey("Note2");
        Assert.False(Unlocked(storyTeller));
        profile.AddLastNoteKey("Note3");
        Assert.True(Unlocked(storyTeller));

        // 100 defeated enemies alone leave BossSlayer locked; one boss defeat completes its
        // conditions.
        SdkController.StatSet(enemies, 100);
        Assert.False(Unlocked(bossSlayer));
        SdkController.StatIncrease(boss);
        Assert.True(Unlocked(bossSlayer));

        Application.Quit();
        GameStart.Boot(folder);
        // After the quit and a new boot on the same folder, the story room stat reads 3, one per
        // distinct note key.
        Assert.Equal(3, SdkController.Instance.StatGet(SdkController.AchievementSetting.StatStoryRoom));
        Assert.True(Unlocked(SdkController.AchievementSetting.Achievements.Single(a => a.name.EndsWith("StoryTeller"))));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GogKeepsStatsInItsOwnCacheAndEpicFallsBackOnTheEmptySdk()
    {
        GameStart.Boot();
        var settings = SdkController.Instance.Settings;
        var stat = SdkController.AchievementSetting.StatTurretFound;
        // The PlayerPrefs key under which the empty SDK keeps this stat; the GOG run must leave it
        // unset.
        var key = "LocalStat" + stat.name;

        settings.Select("GOG");
        // The selection only counts for a controller made after it, so the old one is replaced.
        RestartSdk();
        SdkController.StatIncrease(stat);
        Assert.Equal(1, SdkController.Instance.StatGet(stat));
        Assert.False(PlayerPrefs.HasKey(key));

        settings.Select("Epic");
        settings.Select("Empty");
        // Epic, Empty, then Epic again: the last selection wins.
        settings.Select("Epic");
        Assert.Equal("Epic", settings.Creator.Description);
        RestartSdk();
        SdkController.StatIncrease(stat);
        // The stat lands in PlayerPrefs with the value 1, because the GOG increase above went to
        // its own cache and not to this key.
        Assert.Equal(1, PlayerPrefs.GetInt(key));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ProfilesAreCreatedChosenAndDeletedInTheWindowAndComeBackAfterARestartWithTheirLastSavedData()
    {
        var folder = NewFolder();
        var profiles = GameStart.Boot(folder).Resolve<ProfileEntityContainer>();
        var window = OpenProfiles();
        CreateInWindow(window, 0, "Ann");
        // Slot 1 is left empty between the two profiles.
        CreateInWindow(window, 2, "Bob");
        Click(Named<Button>(Rows(window)[0], "Choose"));
        var ann = profiles.ChooseEntity;
        Assert.Equal("Ann", ann.Name);
        ann.AdjustDust(40);
        ann.SaveTutorial(DataAssets.Load<TutorialAsset>("Tutorial/FirstSteps"));
        ann.BoughtRelics.Add("Drill:1");
        SceneManager.LoadScene("Menu");
        // Loading the Menu scene saves the profiles, one file each for Ann and Bob.
        Engine.Step();
        Assert.Equal(2, Directory.GetFiles(Path.Combine(folder, "Saves")).Length);

        // A save that can't be written fails, and the saves after it still go through.
        var annSave = Path.Combine(folder, "Saves", "0Ann.save");
        File.Delete(annSave);
        // A folder now holds the save's file name, so writing Ann's save fails.
        Directory.CreateDirectory(annSave);
        SceneManager.LoadScene("Menu");
        Engine.Step();
        // The folder is removed so that the later saves can write the file again.
        Directory.Delete(annSave);

        // 40 plus 2 gives the 42 expected after the restart, so this later change has to reach the
        // save.
        ann.AdjustDust(2);
        WindowsAggregator.SetWindow("ChooseProfile");
        Engine.Step();
        window = Object.FindObjectOfType<ChooseProfileWindow>();
        // Row 2 is Bob, confirmed with Yes; after the restart slot 2 is empty.
        Click(Named<Button>(Rows(window)[2], "Remove"));
        Click(Named<Button>(window, "Yes"));
        Application.Quit();

        GameStart.Boot(folder);
        var loaded = ProjectContext.Instance.Container.Resolve<ProfileEntityContainer>().GetProfiles();
        Assert.Equal(new[] { "Ann", null, null }, loaded.Select(p => p?.Name));
        Assert.Equal(42, loaded[0].DustQuantity);
        Assert.Equal(new[] { "FirstSteps" }, loaded[0].Tutorials);
        Assert.Equal(new[] { "Drill:1" }, loaded[0].BoughtRelics);
        // Empty slots show the "New game" label.
        Assert.Equal(new[] { "Ann", "New game", "New game" },
            Rows(OpenProfiles()).Select(r => Named<TMPro.TextMeshProUGUI>(r, "Name").text));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OptionsApplyScreenLanguageAndVolumesAndKeepThemAcrossARestartWhileADeclinedPopupPutsTheScreenBack()
    {
        var folder = NewFolder();
        GameStart.Boot(folder);
        Assert.Equal(60, Application.targetFrameRate);
        var options = OpenWindow<OptionsWindow>("Options");
        // The language is put back to English in finally, because later tests run in the same
        // process.
        try
        {
            Click(Named<Button>(Named<OptionsResolutionSwitcher>(options, "Resolution"), "Right"));
            Named<Toggle>(options, "PlayInWindow").isOn = true;
            Click(Named<Button>(options, "Apply"));
            Click(Named<Button>(options, "Yes"));
            // One step right on the switcher and PlayInWindow give 2560x1440, windowed, once Yes
            // confirms.
            Assert.Equal((2560, 1440, false), (Screen.width, Screen.height, Screen.fullScreen));

            Click(Named<Button>(Named<OptionsResolutionSwitcher>(options, "Resolution"), "Left"));
            Click(Named<Button>(options, "Apply"));
            // Apply changes the screen at once, before the popup is answered.
            Assert.Equal(1920, Screen.width);
            // Declining puts back the size confirmed before.
            Click(Named<Button>(options, "No"));
            Assert.Equal((2560, 1440, false), (Screen.width, Screen.height, Screen.fullScreen));

            Click(Named<Button>(Named<OptionsLanguageSwitcher>(options, "Language"), "Right"));
            Click(Named<Button>(options, "Apply"));
            Assert.Equal("Russian", Localization.Language);
            Named<Slider>(options, "Sound").value = 0.5f;
            Click(Named<Button>(options, "Exit"));
            Application.Quit();

            GameStart.Boot(folder);
            Assert.Equal((2560, 1440, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal(("Russian", 60), (Localization.Language, Application.targetFrameRate));
            // Compared to two decimal places.
            Assert.Equal(0.5f, AdvancedAudioManager.GetVolume(ChannelType.Sounds, false), 2);
            options = OpenWindow<OptionsWindow>("Options");
            Assert.Equal("2560x1440", Named<TMPro.TextMeshProUGUI>(Named<OptionsResolutionSwitcher>(options, "Resolution"), "Text").text);
            Assert.Equal("Русский", Named<TMPro.TextMeshProUGUI>(Named<OptionsLanguageSwitcher>(options, "Language"), "Text").text);
        }
        finally
        {
            Localization.Language = "English";
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AReboundKeyWorksAndIsKeptAcrossARestartUntilResetRestoresTheDefault()
    {
        var folder = NewFolder();
        var input = GameStart.Boot(folder).Resolve<PlayerInputSystemHandler>();
        var interactions = 0;
        input.OnInteract += () => interactions++;
        var bindings = OpenWindow<BindingOptionsWindow>("Bindings");
        // Change waits for the next control, here k, and Accept stores it.
        Click(Named<Button>(InteractRow(bindings), "Change"));
        Tap("k");
        Click(Named<Button>(bindings, "Accept"));
        // e no longer interacts; only k counts.
        Tap("e", "k");
        Assert.Equal(1, interactions);
        Application.Quit();

        input = GameStart.Boot(folder).Resolve<PlayerInputSystemHandler>();
        interactions = 0;
        input.OnInteract += () => interactions++;
        Tap("k");
        Assert.Equal(1, interactions);
        Click(Named<Button>(OpenWindow<BindingOptionsWindow>("Bindings"), "Reset"));
        // After Reset k does nothing and e interacts: 1 becomes 2.
        Tap("k", "e");
        Assert.Equal(2, interactions);
        // Reset also removes the saved binding from PlayerPrefs.
        Assert.False(PlayerPrefs.HasKey("Interact0"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void InputHintsShowTheIconAndTextOfTheDeviceInUse()
    {
        GameStart.Boot();
        // A keyboard tap first makes the keyboard the device in use.
        Tap("e");
        // The hint is made through the scene's container, so its components are injected.
        var hint = MenuContainer().InstantiatePrefab(DataAssets.Load<GameObject>("Input/InteractHint"), null);
        var icon = hint.GetComponentInChildren<UnityEngine.UI.Image>();
        var label = hint.GetComponentInChildren<LocalizedTextMeshProUGUI>();
        Assert.Equal(("Icons/Key_e", "Hints/Keyboard"), (icon.sprite.name, label.Id));

        // The device's product and maker pick the icon set: this one gives the Xbox icons, the
        // next one the PS icons.
        InputSystem.AddDevice<Gamepad>("Xbox Controller", "Microsoft");
        Tap("<Gamepad>/buttonSouth");
        Assert.Equal(("Icons/Xbox_buttonSouth", "Hints/Gamepad"), (icon.sprite.name, label.Id));

        InputSystem.AddDevice<Gamepad>("Wireless Controller", "Sony Interactive Entertainment");
        Tap("<Gamepad>/buttonSouth");
        Assert.Equal("Icons/PS_buttonSouth", icon.sprite.name);

        // A keyboard tap after the gamepads switches the hint back.
        Tap("e");
        Assert.Equal(("Icons/Key_e", "Hints/Keyboard"), (icon.sprite.name, label.Id));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TextsFollowTheChosenLanguage()
    {
        GameStart.Boot();
        Tap("e");
        var hint = MenuContainer().InstantiatePrefab(DataAssets.Load<GameObject>("Input/InteractHint"), null);
        var text = hint.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        // Cast to string, a LocalizedString gives its term in the current language.
        var newGame = new LocalizedString { Term = "Profiles/NewGame" };
        Assert.Equal(("Press the key", "New game"), (text.text, (string)newGame));
        try
        {
            Localization.Language = "Russian";
            // Text already on screen is rewritten when the language changes.
            Assert.Equal(("Нажмите клавишу", "Новая игра"), (text.text, (string)newGame));
        }
        finally
        {
            Localization.Language = "English";
        }
        Assert.Equal("Press the key", text.text);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The container of the SceneContext found among the loaded objects.
    /// </summary>
    private static DiContainer MenuContainer() => Object.FindObjectOfType<SceneContext>().Container;

    [Fact]
    public void LockAllExceptKeepsTheSparedInputsAndStopsMovementUntilUnlockAll()
    {
        var input = GameStart.Boot().Resolve<PlayerInputSystemHandler>();
        var events = new List<string>();
        input.OnInput += v => { if (v != Vector2.zero) events.Add("move"); };
        input.OnSwitchTurret += d => events.Add("switch " + d);
        input.OnShootStart += () => events.Add("shoot");
        // Only Turret_SwitchNext is spared: during the lock x gives switch 1 while d, z and the
        // left button give nothing; after UnlockAll, d and z give move and switch -1.
        input.LockAllExcept(new List<string> { "Turret_SwitchNext" });
        Tap("d", "x", "z", "<Mouse>/leftButton");
        input.UnlockAll();
        Tap("d", "z");
        Assert.Equal(new[] { "switch 1", "move", "switch -1" }, events);
    }

    [Fact]
    public void AnOffRatioScreenStartsInTheDefaultWindowAndStepsBackToTheFirstListedSize()
    {
        var folder = NewFolder();
        GameStart.Boot(folder);
        // 1280x1024 has another ratio than the listed sizes.
        Screen.SetResolution(1280, 1024, FullScreenMode.FullScreenWindow);
        var resolution = Named<OptionsResolutionSwitcher>(OpenWindow<OptionsWindow>("Options"), "Resolution");
        Click(Named<Button>(resolution, "Left"));
        Assert.Equal("1280x720", Named<TMPro.TextMeshProUGUI>(resolution, "Text").text);

        // An unlisted size is written as the saved one; the next boot still starts at 1280x720 in
        // a window.
        PlayerPrefs.SetInt(PureResolution.ResolutionWidthKey, 1280);
        PlayerPrefs.SetInt(PureResolution.ResolutionHeightKey, 1024);
        Application.Quit();
        GameStart.Boot(folder);
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AClashingBindingLocksAcceptAndADeniedControlIsPutBack()
    {
        GameStart.Boot();
        var bindings = OpenWindow<BindingOptionsWindow>("Bindings");
        var accept = Named<Button>(bindings, "Accept");
        var row = InteractRow(bindings);
        Click(Named<Button>(row, "Change"));
        // w clashes with another binding, so Accept is disabled; k clashes with nothing and
        // enables it.
        Tap("w");
        Assert.False(accept.interactable);
        Click(Named<Button>(row, "Change"));
        Tap("k");
        Assert.True(accept.interactable);
        Click(Named<Button>(row, "Change"));
        // enter is denied, and the row shows E, the accepted key, not the unaccepted k.
        Tap("enter");
        Assert.Equal("E", Named<TMPro.TextMeshProUGUI>(row, "Key").text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnUnreadableSaveIsSkippedAndTheOtherProfilesStillLoad()
    {
        var folder = NewFolder();
        // Ann is created in slot 1.
        GameStart.Boot(folder).Resolve<ProfileEntityContainer>().CreateProfile("Ann", 1);
        Application.Quit();
        // An unparsable file written in the Saves folder, named like the save files.
        File.WriteAllText(Path.Combine(folder, "Saves", "0Bob.save"), "{ not a save");
        var profiles = GameStart.Boot(folder).Resolve<ProfileEntityContainer>().GetProfiles();
        // Ann still loads into slot 1 and the unreadable file fills no slot.
        Assert.Equal(new[] { null, "Ann", null }, profiles.Select(p => p?.Name));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The step lets the window be built; FindObjectOfType returns the first T it finds, or null.
    /// </summary>
    private static T OpenWindow<T>(string id) where T : Component
    {
        WindowsAggregator.SetWindow(id);
        Engine.Step();
        return Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// Single throws unless exactly one row carries the Interact label id.
    /// </summary>
    private static BindingOption InteractRow(BindingOptionsWindow window) =>
        window.GetComponentsInChildren<BindingOption>().Single(r => r.GetComponentInChildren<LocalizedTextMeshProUGUI>().Id == "Bindings/Interact");

    private static ChooseProfileWindow OpenProfiles()
    {
        // First throws if no button named Continue is active in the scene.
        Click(Object.FindObjectsOfType<Button>().First(b => b.name == "Continue"));
        return Object.FindObjectOfType<ChooseProfileWindow>();
    }

    /// <summary>
    /// Inactive rows are included, so every slot has its row.
    /// </summary>
    private static ChooseProfileElement[] Rows(ChooseProfileWindow window) => window.GetComponentsInChildren<ChooseProfileElement>(true);

    private static void CreateInWindow(ChooseProfileWindow window, int slot, string name)
    {
        Click(Named<Button>(Rows(window)[slot], "Create"));
        Named<TMPro.TMP_InputField>(window, "Name").text = name;
        Click(Named<Button>(window, "Submit"));
    }

    /// <summary>
    /// Inactive children count too; First throws when no component of that GameObject name exists.
    /// </summary>
    private static T Named<T>(Component root, string name) where T : Component =>
        root.GetComponentsInChildren<T>(true).First(c => c.name == name);

    private static void Click(Button button)
    {
        // Invoking onClick calls the listeners whether or not the button is interactable, so the
        // tests read interactable themselves.
        button.onClick.Invoke();
        Engine.Step();
    }

    private static ProfileEntity CreateChosenProfile(DiContainer container, string name)
    {
        var profiles = container.Resolve<ProfileEntityContainer>();
        // CreateProfile returns the slot index, used to pick the new profile from GetProfiles.
        return profiles.ChooseEntity = profiles.GetProfiles()[profiles.CreateProfile(name)];
    }

    /// <summary>
    /// The empty SDK marks an unlocked achievement with 1 under "LocalAch" plus its name.
    /// </summary>
    private static bool Unlocked(SDK.Achievement achievement) => PlayerPrefs.GetInt("LocalAch" + achievement.name) == 1;

    /// <summary>
    /// Puts up a new SDK controller from the same data, as a start with the edited settings would.
    /// </summary>
    private static void RestartSdk()
    {
        Object.Destroy(SdkController.Instance.gameObject);
        // Destroy is carried out at the end of the frame, so the old controller is gone before the
        // new one is made.
        Engine.Step();
        Object.Instantiate(DataAssets.Load<GameObject>("SdkController"));
        // This step lets the new controller run its start-up.
        Engine.Step();
    }

    private static void Tap(params string[] controls)
    {
        foreach (var control in controls)
        {
            // Controls that start with "<" are full paths; any other name is a keyboard key.
            var path = control.StartsWith("<") ? control : "<Keyboard>/" + control;
            InputSystem.Press(path);
            Engine.Step();
            InputSystem.Release(path);
            Engine.Step();
        }
    }

    /// <summary>
    /// The same kind of folder Boot makes by default, kept here so a test can boot on it again.
    /// </summary>
    private static string NewFolder() => Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
}
