/*
 * Exercises the game's menu windows and first game scene as xUnit facts: each boots the game with
 * GameStart.Boot, then drives it with key presses, pad controls and direct button invokes while
 * stepping the engine. The helpers build on each other: OpenRoom leaves the notice with Space,
 * ChooseNewProfile creates, submits and chooses the first profile slot until Room is focused, and
 * StartGame then clicks Play and waits for the session and the loading to finish. Windows are
 * looked up by ID among every component under the active scene's roots, including inactive ones.
 * Each pad-driven block taps keyboard Enter in a finally, and most facts end by asserting that
 * Engine.Exceptions is empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Actions.Tutorial.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Windows.Core;
using Xunit;
using Zenject;

/// <summary>
/// The window stack, window openers, pad and keyboard navigation, menus, letters and the talent window.
/// </summary>
public class WindowTests
{
    [Fact]
    public void WindowStackOpensByIdFadesInAndClosingFadesOutAndRefocusesTheWindowBelow()
    {
        GameStart.Boot();
        OpenRoom();
        Click("Room", "Options");
        var options = Win("Options");
        var fade = options.GetComponent<CanvasGroup>();
        // Opening Options takes the focus from Room, and the aggregator reports it as opened by
        // its window asset.
        Assert.True(options.IsFocus && !Win("Room").IsFocus && WindowsAggregator.IsWindowOpened(Asset("Options")));
        // The fade-in runs over frames, so RunUntil keeps stepping until alpha reaches exactly 1
        // and the group turns interactable.
        Assert.True(GameStart.RunUntil(() => fade.alpha == 1f && fade.interactable));

        Click("Options", "Exit");
        // One step after Exit the window is still active with alpha below 1, so closing fades out
        // before it deactivates.
        Engine.Step();
        Assert.True(options.gameObject.activeSelf && fade.alpha < 1f);
        Assert.True(GameStart.RunUntil(() => !options.gameObject.activeSelf));
        Assert.True(Win("Room").IsFocus && !WindowsAggregator.IsWindowOpened(Asset("Options")));

        // Reopening must reuse the same Window instance, leaving exactly one Window with the
        // Options ID in the scene.
        Click("Room", "Options");
        Assert.Same(options, Win("Options"));
        Assert.Single(All<Window>(), w => w.ID == "Options");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AKeyLeavesTheNoticeAndAChosenProfileSkipsStraightToTheRoomOnTheNextMenu()
    {
        GameStart.Boot();
        Assert.True(Win("Notice").IsFocus);
        // Space leaves the Notice; within five seconds ChooseProfile is focused and the Notice
        // object is deactivated.
        Engine.PressKey(KeyCode.Space);
        Assert.True(GameStart.RunUntil(() => Focused("ChooseProfile"), 5));
        Assert.False(Win("Notice").gameObject.activeSelf);
        ChooseNewProfile();

        // Once a profile is chosen, a reload of Menu focuses Room without passing through
        // ChooseProfile, and the Notice ends up closed.
        SceneManager.LoadScene("Menu");
        Assert.True(GameStart.RunUntil(() => Focused("Room")));
        Assert.True(GameStart.RunUntil(() => !Win("Notice").IsOpened));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheNoticeMovesOnByItselfAfterItsTimerAndIsSkippedOnceShown()
    {
        // A fresh folder per run, passed to both boots, so whatever the first boot records there
        // is what the second boot reads.
        var folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        GameStart.Boot(folder);
        var clock = Stopwatch.StartNew();
        Assert.True(GameStart.RunUntil(() => Focused("ChooseProfile")));
        // With no key pressed, the notice's own timer moves on; the elapsed wall-clock time must
        // land between 2.5 and 8 seconds.
        Assert.InRange(clock.Elapsed.TotalSeconds, 2.5, 8);

        GameStart.Boot(folder);
        // The second boot on the same folder reaches ChooseProfile within five seconds with the
        // Notice never opened.
        Assert.True(GameStart.RunUntil(() => Focused("ChooseProfile") && !Win("Notice").IsOpened, 5));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PadMovesTheSelectionConfirmsInTheRoomAndCancelClosesTheTopmostMenu()
    {
        GameStart.Boot();
        OpenRoom();
        var room = Win("Room").GetComponent<GamepadSelectableGroup>();
        UsePad();
        try
        {
            Tap("<Gamepad>/dpad/down");
            Assert.Equal("Options", room.CurrentSelected.name);
            // A pointer enter with a null event moves the same selection the pad moves, so Up
            // afterwards goes from Credits back to Options.
            Child(room.transform, "Credits").GetComponent<GamepadSelectable>().OnPointerEnter(null);
            Assert.Equal("Credits", room.CurrentSelected.name);
            Tap("<Gamepad>/dpad/up");
            Assert.Equal("Options", room.CurrentSelected.name);

            WaitRealTime(300);
            Tap("<Gamepad>/buttonSouth");
            Assert.True(Focused("Options"));
            var options = Win("Options").GetComponent<GamepadSelectableGroup>();
            // The pad selection passes from the Room group to the Options group over frames, not
            // at once.
            Assert.True(GameStart.RunUntil(() => options.isSelected && !room.isSelected));
            WaitRealTime(300);
            // East cancels the topmost menu: Options closes and Room gets the focus back.
            Tap("<Gamepad>/buttonEast");
            Assert.True(GameStart.RunUntil(() => Focused("Room") && !Win("Options").IsOpened));
        }
        finally
        {
            // Runs even when an assertion above throws.
            Tap("<Keyboard>/enter");
        }
        Assert.Empty(Engine.Exceptions);
    }

    // With only a pad, the d-pad walks from Play, the Room's first selection, through every relic card's Buy, and
    // South buys the selected card's tier (DashUp's first, 10 dust), refused without the dust.
    [Fact]
    public void PadReachesEveryRelicCardAndSouthBuysIt()
    {
        GameStart.Boot();
        OpenRoom();
        var room = Win("Room").GetComponent<GamepadSelectableGroup>();
        // The relic's shop data, read for its CurrentTier before and after the buys.
        var dashUp = Sirenix.Serialization.DataAssets.Load<ShopRelicElement>("Player/Relics/DashUp");
        UsePad();
        try
        {
            Assert.Equal("Play", room.CurrentSelected.name);
            var reached = new System.Collections.Generic.List<string>();
            // Each character maps to a d-pad tap (l to left, r to right, anything else to down);
            // after each tap the selection is recorded as parent name and own name, such as a card
            // name followed by /Buy.
            foreach (var direction in "llllldrrrrdllll")
            {
                Tap(direction == 'l' ? "<Gamepad>/dpad/left" : direction == 'r' ? "<Gamepad>/dpad/right" : "<Gamepad>/dpad/down");
                reached.Add(room.CurrentSelected.transform.parent.name + "/" + room.CurrentSelected.name);
                // Only the selection after the first tap is used for buying; every later tap is
                // just recorded.
                if (reached.Count > 1)
                    continue;
                WaitRealTime(300);
                Tap("<Gamepad>/buttonSouth");
                // With no dust the first South changes nothing and the tier stays 0.
                Assert.Equal(0, dashUp.CurrentTier);
                var profile = ProjectContext().Resolve<ProfileEntityContainer>().ChooseEntity;
                profile.AdjustDust(10);
                Tap("<Gamepad>/buttonSouth");
                // After 10 dust is added, South raises the tier from 0 to 1 and spends all 10,
                // leaving 0.
                Assert.Equal((1, 0), (dashUp.CurrentTier, profile.DustQuantity));
            }
            // Duplicates are dropped and both sides sorted, so the walk must reach every relic
            // card's Buy in the active scene and no other control.
            Assert.Equal(All<ShopRelicBehaviour>().Select(c => c.name + "/Buy").OrderBy(n => n), reached.Distinct().OrderBy(n => n));
        }
        finally
        {
            Tap("<Keyboard>/enter");
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CreditsScrollUpAfterTheirFadeAndAKeyClosesThemBackToTheRoom()
    {
        GameStart.Boot();
        OpenRoom();
        Click("Room", "Credits");
        var credits = Win("Credits");
        // The first text in the credits reads Credits and serves as the marker whose height shows
        // the scroll.
        var first = credits.GetComponentsInChildren<TextMeshProUGUI>().First();
        Assert.Equal("Credits", first.text);
        // The first 40 frames cover the fade; its y is sampled then, and 30 frames later it must
        // be higher.
        Engine.RunFrames(40);
        var start = first.rectTransform.anchoredPosition.y;
        Engine.RunFrames(30);
        Assert.True(first.rectTransform.anchoredPosition.y > start);

        // Space closes the credits and refocuses Room while the Menu scene stays active.
        Engine.PressKey(KeyCode.Space);
        Assert.True(GameStart.RunUntil(() => !credits.gameObject.activeSelf && Focused("Room")));
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ThePlayButtonLoadsTheGameOnlyWhileNoTutorialStepLocksIt()
    {
        var loader = GameStart.Boot().Resolve<LoadSceneEntity>();
        OpenRoom();
        // Handle returns an enumerator, and one MoveNext runs it up to its first yield or its end,
        // which here is enough to apply the lock.
        new PlayButtonLockToggle { IsLocked = true }.Handle(null).MoveNext();
        Click("Room", "Play");
        // While locked, clicking Play starts no loading at all.
        Assert.False(loader.IsLoading);

        new PlayButtonLockToggle { IsLocked = false }.Handle(null).MoveNext();
        Click("Room", "Play");
        Assert.True(loader.IsLoading);
        Assert.True(GameStart.RunUntil(() => SceneManager.GetActiveScene().name == "Loading", 5));
    }

    [Fact]
    public void LinkMusicAndQuitButtonsOpenTheRegionUrlClickAndQuit()
    {
        GameStart.Boot();
        OpenRoom();
        // Console.Out is swapped to capture the line written when the URL is opened, then restored
        // in finally whether or not the click throws.
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try
        {
            Click("Room", "Community");
        }
        finally
        {
            Console.SetOut(console);
        }
        // The expected line is built from the localized Menu/CommunityUrl text.
        Assert.Contains("Application.OpenURL: " + Localization.GetTranslation("Menu/CommunityUrl") + Environment.NewLine, log.ToString());

        // Quit plays the TapButton clip and raises Engine.QuitRequested.
        Click("Room", "Quit");
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "TapButton");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void EscapeStartAndAPadDisconnectOpenThePauseAndTheControlsShowOncePerRun()
    {
        StartGame();
        // On entering the game the Controls window is focused first, and Space closes it.
        Assert.True(Focused("Controls"));
        Engine.PressKey(KeyCode.Space);
        Assert.True(GameStart.RunUntil(() => Focused("Game"), 5));
        Engine.PressKey(KeyCode.Escape);
        // Pause stops game time: Time.timeScale must reach 0 while Pause is focused.
        Assert.True(GameStart.RunUntil(() => Focused("Pause") && Time.timeScale == 0f, 5));
        Engine.PressKey(KeyCode.Escape);
        Assert.True(GameStart.RunUntil(() => Focused("Game"), 5));

        var pad = UsePad();
        try
        {
            Tap("<Gamepad>/start");
            Assert.True(Focused("Pause"));
            Tap("<Gamepad>/start");
            Assert.True(Focused("Game"));
            // Unplugging the pad made by UsePad, whose description names a maker, opens the pause
            // on its own.
            InputSystem.RemoveDevice(pad);
            Assert.True(Focused("Pause"));

            // A pad whose description names no maker closes the pause too, and unplugging it opens nothing.
            pad = InputSystem.AddDevice<Gamepad>();
            Tap("<Gamepad>/start");
            Assert.True(Focused("Game"));
            InputSystem.RemoveDevice(pad);
            Assert.True(Focused("Game"));
        }
        finally
        {
            Tap("<Keyboard>/enter");
        }

        // The second half leaves through Pause's Menu, waits for Room with loading finished, then
        // enters the game again with Play.
        Click("Pause", "Menu");
        var loader = ProjectContext().Resolve<LoadSceneEntity>();
        Assert.True(GameStart.RunUntil(() => Focused("Room") && !loader.IsLoading, 10));
        Click("Room", "Play");
        Assert.True(GameStart.RunUntil(() => Focused("Game"), 30));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheDeathScreenOpensWhenTheHubFallsAndBlocksPlayerInput()
    {
        var game = StartGame();
        var player = game.Resolve<PlayerEntity>();
        var hub = game.Resolve<WorldEntity>().CurrentHub;
        // Killing the world's current hub must bring up the death screen within five seconds.
        hub.Health.Kill(new HealthChangeContext(null, hub, hub.Health.Max, Vector2.zero));
        Assert.True(GameStart.RunUntil(() => Focused("DeathScreen"), 5));

        // The spider lets the hero go, as its detach does; the death screen still holds the input.
        player.Subscribe(game.Resolve<SpiderEntity>());
        // Even after subscribing the spider, player input stays unsubscribed while the death
        // screen is up.
        Assert.False(player.IsInputSubscribed);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void InteractInAStoryRoomShowsItsLetterAndRecordsTheNoteOnce()
    {
        var game = StartGame();
        var letter = All<LetterTrigger>().First();
        var view = letter.GetComponentInChildren<LetterUIView>(true);
        // The interact prompt is the first child of the letter's Zone child.
        var prompt = Child(letter.transform, "Zone").GetChild(0).gameObject;
        var profile = ProjectContext().Resolve<ProfileEntityContainer>().ChooseEntity;
        Assert.False(string.IsNullOrEmpty(letter.NoteKey));
        Assert.DoesNotContain(letter.NoteKey, profile.LastNoteKeys);

        // E pressed far from the letter shows neither the letter nor the prompt.
        Tap("<Keyboard>/e");
        WaitRealTime(300);
        Assert.False(view.gameObject.activeSelf || prompt.activeSelf);
        // Moving the letter onto the hero brings its prompt up within five seconds.
        letter.transform.position = game.Resolve<PlayerEntity>().HeroEntity.Position;
        Assert.True(GameStart.RunUntil(() => prompt.activeSelf, 5));
        // Two rounds of reading: E opens the view over frames, and a second E closes it by the
        // next tap.
        for (var i = 0; i < 2; i++)
        {
            Tap("<Keyboard>/e");
            Assert.True(GameStart.RunUntil(() => view.gameObject.activeSelf, 5));
            Tap("<Keyboard>/e");
            Assert.False(view.gameObject.activeSelf);
        }
        Assert.Equal(letter.NoteKey, view.GetComponentInChildren<LocalizedTextMeshProUGUI>(true).Id);
        // Although the letter is read twice, its note key is recorded only once.
        Assert.Single(profile.LastNoteKeys, k => k == letter.NoteKey);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTalentWindowListsOneColumnPerBranchAndTabScrollsTheColumns()
    {
        var game = StartGame();
        Tap("<Keyboard>/c");
        var window = Win("Talents");
        Assert.True(window.IsFocus);
        // One TalentBranchUI per branch that the TalentInjector holds.
        Assert.Equal(game.Resolve<TalentInjector>().Branches.Count, window.GetComponentsInChildren<TalentBranchUI>().Length);

        // The controls window left open under it hears a pad's start only while it is focused.
        Assert.True(Win("Controls").isActiveAndEnabled);
        var pad = UsePad();
        Tap("<Gamepad>/start");
        InputSystem.RemoveDevice(pad);
        // RunUntil must time out here, so Talents keeps the focus for the whole two seconds after
        // the pad's start.
        Assert.False(GameStart.RunUntil(() => !Focused("Talents"), 2));

        var columns = (RectTransform)Child(window.transform, "Content");
        WaitRealTime(500);
        Tap("<Keyboard>/tab");
        // Tab scrolls the Content columns until their x is exactly -420.
        Assert.True(GameStart.RunUntil(() => columns.anchoredPosition.x == -420f, 5));
        Tap("<Keyboard>/c");
        Assert.True(GameStart.RunUntil(() => !window.IsOpened, 5));
        Assert.Empty(Engine.Exceptions);
    }

    // ---- helpers ----

    private static DiContainer ProjectContext() => Zenject.ProjectContext.Instance.Container;

    /// <summary>
    /// Boots, enters the game through Room's Play, and returns the game scene's container, not the
    /// project's.
    /// </summary>
    private static DiContainer StartGame()
    {
        var project = GameStart.Boot();
        OpenRoom();
        Click("Room", "Play");
        // Waits up to 30 seconds for both the session init and the end of loading.
        Assert.True(GameStart.RunUntil(() => project.Resolve<SessionEntitiesInitable>().IsInited
            && !project.Resolve<LoadSceneEntity>().IsLoading, 30));
        // The SceneContext found is the one loaded with the game scene.
        return UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
    }

    private static void OpenRoom()
    {
        Engine.PressKey(KeyCode.Space);
        Assert.True(GameStart.RunUntil(() => Focused("ChooseProfile"), 5));
        ChooseNewProfile();
    }

    /// <summary>
    /// Create and Choose are invoked straight on the first slot's children, and Submit through
    /// Click on the ChooseProfile window.
    /// </summary>
    private static void ChooseNewProfile()
    {
        var slot = Win("ChooseProfile").GetComponentsInChildren<ChooseProfileElement>().First();
        Child(slot.transform, "Create").GetComponent<Button>().onClick.Invoke();
        Click("ChooseProfile", "Submit");
        Child(slot.transform, "Choose").GetComponent<Button>().onClick.Invoke();
        Assert.True(GameStart.RunUntil(() => Focused("Room"), 5));
    }

    /// <summary>
    /// The true argument includes inactive objects, so closed windows are found too; objects
    /// outside the active scene are not.
    /// </summary>
    private static T[] All<T>() where T : Component =>
        SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<T>(true)).ToArray();

    /// <summary>
    /// Gives null when no window has that ID.
    /// </summary>
    private static Window Win(string id) => All<Window>().FirstOrDefault(w => w.ID == id);

    /// <summary>
    /// A missing window yields false rather than a null dereference.
    /// </summary>
    private static bool Focused(string id) => Win(id) is { } window && window.IsOpened && window.IsFocus;

    private static WindowAsset Asset(string id) => Sirenix.Serialization.DataAssets.Load<WindowAsset>("Windows/" + id);

    private static void Click(string window, string button)
    {
        // Invokes onClick directly, so inactive or non-interactable buttons fire too; First throws
        // if no button has the name.
        Win(window).GetComponentsInChildren<Button>(true).First(b => b.name == button).onClick.Invoke();
        Engine.Step();
    }

    /// <summary>
    /// Searches direct children only and returns null when none matches.
    /// </summary>
    private static Transform Child(Transform parent, string name)
    {
        for (var i = 0; i < parent.childCount; i++)
            if (parent.GetChild(i).name == name)
                return parent.GetChild(i);
        return null;
    }

    /// <summary>
    /// Press and release each get their own engine step, so the game sees them in separate frames.
    /// </summary>
    private static void Tap(string control)
    {
        InputSystem.Press(control);
        Engine.Step();
        InputSystem.Release(control);
        Engine.Step();
    }

    /// <summary>
    /// Plugs in a pad and nudges its right stick, which only switches the input mode, so later presses count.
    /// </summary>
    private static Gamepad UsePad()
    {
        var pad = InputSystem.AddDevice<Gamepad>("Xbox Controller", "Microsoft");
        InputSystem.SetValue("<Gamepad>/rightStick", new Vector2(1, 0));
        Engine.Step();
        InputSystem.SetValue("<Gamepad>/rightStick", Vector2.zero);
        Engine.Step();
        return pad;
    }

    /// <summary>
    /// Steps the engine until the wall-clock time passes, so the number of frames run depends on
    /// how fast each step is.
    /// </summary>
    private static void WaitRealTime(int milliseconds)
    {
        var clock = Stopwatch.StartNew();
        while (clock.ElapsedMilliseconds < milliseconds)
            Engine.Step();
    }
}
