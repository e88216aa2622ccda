/*
 * Each test boots the project through GameStart, takes or creates the first profile, loads the
 * Game scene through LoadSceneEntity, and then drives frames and simulated input through Engine
 * and the input system. The tests check the tutorial flow, weather changes, camera framing, a
 * story dialog and the endgame flags. StartGame marks every tutorial done on a profile with none,
 * unless told not to, and returns the scene's container so a test can resolve in-scene entities
 * such as FoeEntity or SpiderEntity. Tests that need saved state boot again on the same temp
 * folder and read the profile back. Every test ends by asserting that Engine.Exceptions is empty.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// The core in the Game scene: scene loading with the session, the tutorial, weather, camera and world triggers.
/// </summary>
public class CoreGameTests
{
    [Fact]
    public void TutorialNotYetDoneRunsItsStepsWaitsForTheUnlockedKeyAndItsBeatenWaveIsRecordedDoneAndDoesNotRunAgain()
    {
        // A new folder under the temp path gives each run a new profile, and a second Boot on the
        // same folder reads back what the first one saved.
        var folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        var project = GameStart.Boot(folder);
        // ChooseProfile is called directly rather than through StartGame, so the new profile keeps
        // no tutorials and the welcome popup can appear.
        ChooseProfile(project);
        var profile = project.Resolve<ProfileEntityContainer>().ChooseEntity;
        var time = project.Resolve<TimeEntity>();
        var dust = profile.DustQuantity;
        project.Resolve<LoadSceneEntity>().LoadSceneAsync("Game", true);
        Assert.True(GameStart.RunUntil(() => Paced() && Popup() == "Tutorial/Welcome", 30));

        // The next step pauses time and shows the Dust popup, having already granted 50 dust,
        // before time plays again.
        Assert.True(GameStart.RunUntil(() => time.IsPaused, 5));
        Assert.Equal(("Tutorial/Dust", dust + 50), (Popup(), profile.DustQuantity));
        Assert.True(GameStart.RunUntil(() => !time.IsPaused, 5));
        var foe = Object.FindObjectOfType<SceneContext>().Container.Resolve<FoeEntity>();
        Engine.RunFrames(120);
        // After 120 frames without input there is no popup, no wave and no record, so the tutorial
        // is waiting for the B key.
        Assert.Equal((null, false, false), (Popup(), foe.WaveSpawned, profile.Tutorials.Contains("FirstSteps")));
        Press("<Keyboard>/b");
        // Single throws unless pressing B spawned exactly one enemy, which the mouse then has to
        // hit.
        var enemy = foe.EnemyEntities.Single();
        Engine.RunFrames(60);
        // Spawning the wave alone does not record the tutorial; only beating its enemy does.
        Assert.False(profile.Tutorials.Contains("FirstSteps"));
        UnityEngine.InputSystem.InputSystem.Press("<Mouse>/leftButton");
        Assert.True(GameStart.RunUntil(() =>
        {
            // The cursor is moved onto the enemy's screen point again on every frame while the
            // button is held, because the enemy keeps moving.
            UnityEngine.InputSystem.InputSystem.SetValue("<Mouse>/position", (Vector2)Camera.main.WorldToScreenPoint(enemy.Position));
            return profile.Tutorials.Contains("FirstSteps");
        }, 10));
        UnityEngine.InputSystem.InputSystem.Release("<Mouse>/leftButton");
        Assert.False(foe.HasEnemy);

        var loading = project.Resolve<LoadSceneEntity>();
        Assert.True(GameStart.RunUntil(() => Paced() && !loading.IsLoading, 30));
        loading.LoadSceneAsync("Menu", false);
        Assert.True(GameStart.RunUntil(() => Paced() && !loading.IsLoading, 30));
        // The reboot on the same folder passes tutorialsDone false, so nothing is marked by hand;
        // 200 quiet frames with no popup and the dust still at the first grant plus 50 show the
        // tutorial did not run again or pay twice.
        var game = StartGame(GameStart.Boot(folder), false);
        Engine.RunFrames(200);
        Assert.Equal((null, dust + 50), (Popup(), game.Resolve<ProfileEntityContainer>().ChooseEntity.DustQuantity));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WeatherChangesAfterItsCooldownOnceTheHeroIsPastItsPositionAndTheTierParallaxFollows()
    {
        var project = GameStart.Boot();
        // The cooldown is set to 1 before the scene loads, so the 90 idle frames only test the
        // position rule.
        project.Resolve<WeatherSetting>().Cooldown = 1;
        var game = StartGame(project);
        var parallax = Object.FindObjectsOfType<TierParallax>().Single();
        var changes = new System.Collections.Generic.List<WeatherType>();
        parallax.OnChangeWeather += changes.Add;
        var hero = game.Resolve<PlayerEntity>().HeroEntity;

        Engine.RunFrames(90);
        Assert.Empty(changes);
        // The hero is placed 4 units past WeatherChangePosX.
        hero.Position = new Vector2(project.Resolve<WeatherSetting>().WeatherChangePosX + 4, hero.Position.y);
        Engine.RunFrames(2);
        // The parallax event carries the weather it has switched to, which is the same value as
        // its CurrentWeather.
        Assert.Equal(new[] { parallax.CurrentWeather }, changes);
        // The second change must not come within the next 40 frames, but it must come within the
        // 30 after them, as the cooldown times changes one after another.
        Engine.RunFrames(40);
        Assert.Single(changes);
        Engine.RunFrames(30);
        Assert.Equal(2, changes.Count);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NightFramingOfTheBaseOutranksTheSpiderWithGlideAndZoomAndADamageShakeAddsOnTop()
    {
        var game = StartGame();
        var camera = game.Resolve<Gameplay.CameraEntity>();
        var spider = game.Resolve<SpiderEntity>();
        var view = Camera.main;
        // The spider is framed 3 units above its position, at the size its camera description
        // gives.
        var framing = spider.Position + new Vector2(0, 3);
        Assert.Equal((camera.CurrentDescription.Size, framing), (view.orthographicSize, (Vector2)view.transform.position));

        // A fixed seed makes the random shake repeat from run to run.
        UnityEngine.Random.InitState(1);
        // A change of -5 health on the spider is a hit, which starts a shake in AdditivePosition
        // and moves the view away from the framing.
        spider.HealthInternal.Change(new HealthChangeContext(null, spider, -5, spider.Position));
        Assert.True(GameStart.RunUntil(() => camera.AdditivePosition.magnitude > 0.05f, 5));
        Assert.True(GameStart.RunUntil(() => Vector2.Distance(framing, view.transform.position) > 0.05f, 5));

        game.Resolve<TimeEntity>().NextNight();
        var point = GameObject.Find("BaseNightView/Point").transform.position;
        Engine.RunFrames(10);
        Assert.Equal("BaseNightCamera", camera.CurrentDescription.name);
        // After 10 frames the size is only part way, because the switch to BaseNightCamera glides
        // in zoom as well as in position and only reaches 16 at the end.
        Assert.InRange(view.orthographicSize, 12.5f, 15.5f);
        Assert.True(GameStart.RunUntil(() => Vector2.Distance(point, view.transform.position) < 0.1f, 5));
        Assert.Equal(16, view.orthographicSize);

        game.Resolve<TimeEntity>().NextDay();
        Engine.RunFrames(2);
        // When day returns, the base night framing gives way again.
        Assert.NotEqual("BaseNightCamera", camera.CurrentDescription.name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheStrangerOfTheGeneratedStoryRoomGlowsWhileTheHeroIsNearAndHisDialogAdvancesAndIsRecorded()
    {
        var game = StartGame();
        var hero = game.Resolve<PlayerEntity>().HeroEntity;
        var profile = game.Resolve<ProfileEntityContainer>().ChooseEntity;
        var start = hero.Position;
        // The story room is generated, so the test waits for its DialogTrigger to exist.
        Assert.True(GameStart.RunUntil(() => Object.FindObjectOfType<DialogTrigger>() != null, 5));
        var npc = Object.FindObjectOfType<DialogTrigger>();
        // The search includes inactive children, because Glow and Prompt start hidden.
        var glow = npc.GetComponentsInChildren<Transform>(true).Single(t => t.name == "Glow").gameObject;
        var prompt = npc.GetComponentsInChildren<Transform>(true).Single(t => t.name == "Prompt").gameObject;
        Assert.False(glow.activeSelf || prompt.activeSelf);
        Visit(hero, npc.transform.position);
        Assert.True(glow.activeSelf && prompt.activeSelf);

        var text = npc.GetComponentInChildren<LocalizedTextMeshProUGUI>(true);
        // E opens the dialog, and each space shows the next line; the third space closes it and
        // records the first line's key in LastNoteKeys.
        Press("<Keyboard>/e");
        Assert.Equal((true, "Story/StrangerHello"), (text.isActiveAndEnabled, text.Id));
        Press("<Keyboard>/space");
        Assert.Equal("Story/StrangerReply", text.Id);
        Press("<Keyboard>/space");
        Assert.Equal("Story/StrangerCore", text.Id);
        Press("<Keyboard>/space");
        Assert.Equal((false, true), (text.isActiveAndEnabled, profile.LastNoteKeys.Contains("Story/StrangerHello")));
        Visit(hero, start);
        Assert.False(glow.activeSelf || prompt.activeSelf);

        // New world metadata built from this profile has no room whose note key is Story/Stranger,
        // so the recorded story room is not generated again.
        var next = Sirenix.Serialization.DataAssets.Load<WorldDescription>("WorldDescription").CreateMetadata(profile).Result;
        Assert.DoesNotContain("Story/Stranger", next.Tiers.SelectMany(t => t.Rooms).Select(r => r.NoteKey));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WithTheVaultsKeyTheCoreOfTheDeepestTierLightsItsLampAndEndsTheBossAndTheFlagsAreKept()
    {
        var folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        var project = GameStart.Boot(folder);
        var game = StartGame(project);
        var hero = game.Resolve<PlayerEntity>().HeroEntity;
        var profile = game.Resolve<ProfileEntityContainer>().ChooseEntity;
        var wall = game.Resolve<WorldEntity>().Wall;
        // The vault is the one branch of the current tier whose biome metadata has a
        // RoomLocationIndex of 0 or more.
        var vault = wall.CurrentTier.Branches.Single(b => b.BiomeMetadata is { RoomLocationIndex: >= 0 });
        Assert.True(vault.TryGetBlock(vault.GetCellPosition(vault.ExitPosition), out var door));
        // Damage equal to its MaxHealth breaks the block at the vault's exit so the hero can reach
        // the key.
        door.TakeDamage(door.MaxHealth, vault.ExitPosition);
        Visit(hero, Object.FindObjectOfType<KeyView>().transform.position);
        Press("<Keyboard>/e");
        Assert.Equal(1, profile.KeyQuantity);

        // Down the tier line into Down1, whose story rooms hold the core's chamber and, below it, the endgame zone.
        Visit(hero, new Vector2(-3, wall.TierDownLine.transform.position.y));
        // The hero moves 2 units further down to cross the line and enter the lower tier.
        Visit(hero, hero.Position + Vector2.down * 2);
        Assert.True(GameStart.RunUntil(() => Object.FindObjectOfType<EndgameTrigger>() != null, 10));
        Assert.Same(wall.Tiers[0], wall.CurrentTier);
        var core = Object.FindObjectOfType<CoreView>();
        var eyeDeaths = 0;
        game.Resolve<BossEntity>().OnEyeDeath += () => eyeDeaths++;
        Assert.False(profile.IsCoreFind);

        // The spider, the hero in it, comes down the shaft to the chamber's mouth.
        var spider = game.Resolve<SpiderEntity>();
        spider.Position = core.transform.position;
        // With the key held, bringing the spider to the core ends the boss within 5 seconds and
        // sets IsCoreFind.
        Assert.True(GameStart.RunUntil(() => profile.IsBossDeath, 5));
        Assert.True(profile.IsCoreFind);
        // Each CoreKeyView shows it is lit by its first child being active.
        Assert.All(core.GetComponentsInChildren<CoreKeyView>(), lamp => Assert.True(lamp.transform.GetChild(0).gameObject.activeSelf));
        Assert.True(GameStart.RunUntil(() => eyeDeaths == 1, 20));
        // The spider stays alive through the boss's end, and the eye-death event fires once.
        Assert.True(spider.HealthInternal.IsAlive);
        Visit(hero, Object.FindObjectOfType<EndgameTrigger>().transform.position);
        Assert.True(profile.IsEndGame);
        Assert.Empty(Engine.Exceptions);

        var loading = project.Resolve<LoadSceneEntity>();
        loading.LoadSceneAsync("Menu", false);
        Assert.True(GameStart.RunUntil(() => Paced() && !loading.IsLoading && SceneManager.GetActiveScene().name == "Menu", 30));
        // A new Boot on the same folder reads the first profile back from disk, so the key and all
        // three flags must have been saved.
        var kept = GameStart.Boot(folder).Resolve<ProfileEntityContainer>().GetFirstProfile();
        Assert.Equal((1, true, true, true), (kept.KeyQuantity, kept.IsCoreFind, kept.IsBossDeath, kept.IsEndGame));
    }

    private static void Visit(IUnitEntity hero, Vector2 position)
    {
        // The hero is moved by hand, and three frames give the triggers time to react to the new
        // position.
        hero.Position = position;
        Engine.RunFrames(3);
    }

    private static void Press(string control)
    {
        // The control is held for one engine step so that actions polled in that frame see it,
        // then released, followed by three frames for the effects.
        UnityEngine.InputSystem.InputSystem.Press(control);
        Engine.Step();
        UnityEngine.InputSystem.InputSystem.Release(control);
        Engine.RunFrames(3);
    }

    /// <summary>
    /// Boots and loads the Game scene with its session. A new profile has its tutorials done here unless the test is
    /// about them, so they don't freeze time in it.
    /// </summary>
    private static DiContainer StartGame(string folder = null) => StartGame(GameStart.Boot(folder));

    private static DiContainer StartGame(DiContainer project, bool tutorialsDone = true)
    {
        ChooseProfile(project);
        var profile = project.Resolve<ProfileEntityContainer>().ChooseEntity;
        // Tutorials are only marked when the profile has none, so a profile that already has
        // records is left as it is.
        if (tutorialsDone && profile.Tutorials.Count == 0)
            project.Resolve<TutorialSettings>().Tutorials.ForEach(profile.SaveTutorial);
        var loading = project.Resolve<LoadSceneEntity>();
        loading.LoadSceneAsync("Game", true);
        Assert.True(GameStart.RunUntil(() => Paced() && !loading.IsLoading, 30));
        // The session must be initialised once loading finishes; the scene's container is
        // returned, not the project's.
        Assert.True(project.Resolve<SessionEntitiesInitable>().IsInited);
        return Object.FindObjectOfType<SceneContext>().Container;
    }

    /// <summary>
    /// Keeps a frame to the player's pace, as the loading and the menu wait in real time.
    /// </summary>
    private static bool Paced()
    {
        System.Threading.Thread.Sleep(16);
        return true;
    }

    /// <summary>
    /// Takes the player's moment in the menu (its own waits use real time) and the first profile, new on a new folder.
    /// </summary>
    private static void ChooseProfile(DiContainer project)
    {
        var frames = 0;
        // More than 10 frames are run at real pace before the profile is read.
        GameStart.RunUntil(() => Paced() && ++frames > 10);
        var profiles = project.Resolve<ProfileEntityContainer>();
        // A profile named Tester is created only when no profile exists, and the first profile is
        // chosen either way.
        if (profiles.GetFirstProfile() == null)
            profiles.CreateProfile("Tester");
        profiles.ChooseEntity = profiles.GetFirstProfile();
    }

    /// <summary>
    /// This gives the Id of the first text whose name starts with TutorialMessage, or null when
    /// none is shown.
    /// </summary>
    private static string Popup() =>
        Object.FindObjectsOfType<LocalizedTextMeshProUGUI>().FirstOrDefault(t => t.name.StartsWith("TutorialMessage"))?.Id;
}
