using System;
using System.IO;
using System.Linq;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// The hero, the spider, the talents, the relic shop and the abilities, driven through the game's start.
/// </summary>
public class PlayerTests
{
    // In the relic shop of the profile's Room, buying a relic tier with dust raises the tier, saves it in the
    // profile and redraws the card; a tier the dust does not cover is refused.
    [Fact]
    public void RelicShopSellsTierForDust()
    {
        var project = GameStart.Boot();
        var profiles = project.Resolve<ProfileEntityContainer>();
        ChooseInRoom(0).AdjustDust(30);
        var card = Child(Object.FindObjectOfType<ShopStarter>().transform, "Cards/Rocket");
        var price = Child(card, "Price/Text").GetComponent<TMPro.TextMeshProUGUI>();
        Assert.True(GameStart.RunUntil(() => price.text == "10", 5));

        Child(card, "Buy").GetComponent<Button>().onClick.Invoke();
        Assert.True(GameStart.RunUntil(() => Child(card, "Tier1").gameObject.activeSelf, 5));
        var rocket = DataAssets.Load<ShopRelicElement>("Player/Relics/Rocket");
        Assert.Equal(1, rocket.CurrentTier);
        Assert.Equal(20, profiles.ChooseEntity.DustQuantity);
        Assert.Contains("Rocket:1", profiles.ChooseEntity.BoughtRelics);
        Assert.Equal("25", price.text);

        Child(card, "Buy").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, rocket.CurrentTier);
        Assert.Equal(20, profiles.ChooseEntity.DustQuantity);
        Assert.Empty(Engine.Exceptions);
    }

    // Movement input moves the hero once the pilot has left the spider, and not while a blocker holds it.
    [Fact]
    public void HeroWalksByInputOnlyOutsideTheSpider()
    {
        var scene = StartGame();
        var hero = scene.Resolve<PlayerEntity>().HeroEntity;
        var docked = hero.Position;
        Hold("<Keyboard>/d", 30);
        Assert.Equal(docked, hero.Position);

        DockAndLeave(scene);
        var start = hero.Position;
        Hold("<Keyboard>/d", 30);
        Assert.True(hero.Position.x > start.x + 1);
        Assert.Empty(Engine.Exceptions);
    }

    // Holding the primary aim on a block drills it down; its resources, with one more on luck, go to the level.
    [Fact]
    public void DrillBreaksAimedBlockIntoResources()
    {
        var scene = StartGame();
        var world = scene.Resolve<WorldEntity>();
        DockAndLeave(scene);
        var hero = scene.Resolve<PlayerEntity>().HeroEntity;
        var (block, stand) = ResourceBlockInReach(world, hero.Position);
        hero.Position = stand;
        scene.Resolve<TalentInjector>().SetTalent(DataAssets.Load<TalentDescription>("Player/Talents/DrillLuck"));
        var loot = block.ResourcesCount + 1;
        var before = world.LevelResources.ToList();

        HoldAt("<Mouse>/leftButton", scene, () => CellCenter(block.BlockPosition), () => block.IsDeath);
        Assert.Equal(before.Count + loot, world.LevelResources.Count);
        Assert.False(world.CurrentBranch.TryGetBlock(block.BlockPosition, out _));
        Assert.Empty(Engine.Exceptions);
    }

    // Walked left, the gun is mirrored once, so its barrel is on the aim's side and a block 5.2 to the left
    // (its face 4.7 away, the rays' reach 5 from the barrel) is drilled.
    [Fact]
    public void WalkingLeftTheDrillReachesABlockToTheLeft()
    {
        var scene = StartGame();
        var world = scene.Resolve<WorldEntity>();
        DockAndLeave(scene);
        var hero = scene.Resolve<PlayerEntity>().HeroEntity;
        var branch = world.CurrentBranch;
        var center = branch.GetCellPosition(hero.Position);
        var block = Enumerable.Range(-30, 60).SelectMany(x => Enumerable.Range(-30, 60).Select(y => center + new Vector3Int(x, y, 0)))
            .Where(cell => branch.TryGetBlock(cell, out _, true) && Enumerable.Range(1, 5).All(d => !Collision().HasTile(cell + Vector3Int.right * d)))
            .OrderBy(cell => (cell - center).sqrMagnitude).First();
        var stand = CellCenter(block) + Vector2.right * 5.2f;
        hero.Position = stand + Vector2.right;
        InputSystem.Press("<Keyboard>/a");
        Assert.True(Run(() => hero.Position.x <= stand.x));
        InputSystem.Release("<Keyboard>/a");

        HoldAt("<Mouse>/leftButton", scene, () => CellCenter(block), () => !branch.TryGetBlock(block, out _));
        Assert.True(Object.FindObjectOfType<DrillGun>().GunBarrelPosition.x < hero.Position.x);
        Assert.Empty(Engine.Exceptions);
    }

    // The alternative aim pulls loose resources into the gun until the storage is full, and the resource
    // computer takes the storage as scrap.
    [Fact]
    public void VacuumStoresResourcesUpToItsSizeAndScrapsThemAtTheComputer()
    {
        var scene = StartGame();
        var world = scene.Resolve<WorldEntity>();
        DockAndLeave(scene);
        var hero = scene.Resolve<PlayerEntity>().HeroEntity;
        var (block, stand) = ResourceBlockInReach(world, hero.Position);
        hero.Position = stand;
        scene.Resolve<TalentInjector>().SetTalent(DataAssets.Load<TalentDescription>("Player/Talents/DrillLuck"));
        HoldAt("<Mouse>/leftButton", scene, () => CellCenter(block.BlockPosition), () => block.IsDeath);
        var loose = world.LevelResources.Where(r => (r.Position - hero.Position).magnitude < 4).ToList();
        Assert.True(loose.Count >= 2);

        var hoover = scene.Resolve<PlayerEntity>().GetAbility<ResourceHooverEntity>();
        hoover.Storage.AddRange(Enumerable.Repeat(block.Resource, hoover.StorageSize - 1));
        var filled = false;
        hoover.OnStorageFilled += () => filled = true;
        HoldAt("<Mouse>/rightButton", scene, () => loose[0].Position, () => filled);
        Assert.Equal(hoover.StorageSize, hoover.Storage.Count);
        Assert.Equal(loose.Count - 1, loose.Count(world.LevelResources.Contains));

        var scrapped = 0;
        scene.Resolve<ScrapProvider>().OnScrapResources += list => scrapped += list.Count;
        hero.Position = Object.FindObjectOfType<Harvest>().transform.position;
        Assert.True(Run(() => hoover.Storage.Count == 0));
        Assert.Equal(hoover.StorageSize, scrapped);
        Assert.Empty(Engine.Exceptions);
    }

    // What enters the spider's harvester is scrapped, and the scrap reaches the wallet one pickup at a time,
    // each with its popup.
    [Fact]
    public void HarvestedScrapReachesWalletOnePickupAtATime()
    {
        var scene = StartGame();
        var world = scene.Resolve<WorldEntity>();
        var wallet = scene.Resolve<PlayerWalletEntity>();
        var ore = DataAssets.Load<DraggingResourceDescription>("Level/Resources/Ore");
        var crystal = DataAssets.Load<DraggingResourceDescription>("Level/Resources/Crystal");
        var harvester = Object.FindObjectOfType<Harvest>().transform.position;
        var dropped = new[] { ore, crystal }.Select(description =>
        {
            var resource = new ResourceEntity(description, scene.Resolve<InjectedCreatingPrefabsFactory>());
            resource.Generate(world.CurrentBranch.GetCellPosition(harvester));
            world.LevelResources.Add(resource);
            return resource;
        }).ToList();

        Assert.True(Run(() => wallet[ore.ResourceTag] == 1));
        Assert.Equal(0, wallet[crystal.ResourceTag]);
        Assert.Single(Object.FindObjectsOfType<BeautyPickupUI>());
        Assert.True(Run(() => wallet[crystal.ResourceTag] == 1));
        Assert.DoesNotContain(dropped, world.LevelResources.Contains);
        Assert.Empty(Engine.Exceptions);
    }

    // The spider moves while a key is held and stops when it is released, docks at the entrance, drills the cave
    // open, and the pilot detaches and attaches.
    [Fact]
    public void SpiderMovesDocksDrillsCaveAndSwapsPilot()
    {
        var scene = StartGame();
        var spider = scene.Resolve<SpiderEntity>();
        var player = scene.Resolve<PlayerEntity>();
        var branch = scene.Resolve<WorldEntity>().CurrentBranch;
        var start = spider.Position;
        Hold("<Keyboard>/w", 30);
        var up = spider.Position;
        Assert.True(up.y > start.y + 1);
        for (var i = 0; i < 30; i++)
            Program.Step();
        Assert.Equal(up, spider.Position);
        Hold("<Keyboard>/s", 30);
        Assert.True(spider.Position.y < up.y - 1);

        var opened = false;
        spider.onCaveOpening += () => opened = true;
        Press("<Keyboard>/f");
        Assert.True(Run(() => opened && spider.CurrentStatus == SpiderEntity.SpiderStatus.Immobilized));
        Assert.Equal(branch.EnterPosition.y, spider.Position.y, 3);
        Assert.False(branch.TryGetBlock(branch.GetCellPosition(branch.EnterPosition), out _));

        Press("<Keyboard>/t");
        Assert.True(Run(() => player.IsInputSubscribed && !spider.IsPlayerAttached));
        Assert.Equal(SpiderEntity.SpiderStatus.WaitingInSpider, spider.CurrentStatus);
        Press("<Keyboard>/r");
        Assert.True(Run(() => spider.IsPlayerAttached));
        Assert.False(player.IsInputSubscribed);

        Press("<Keyboard>/c");
        Assert.True(Run(() => Object.FindObjectOfType<TalentWindow>() != null));
        Assert.Empty(Engine.Exceptions);
    }

    // A talent bought in the spider's talent window costs wallet resources, gives its parameters to the
    // containers that hold it and unlocks the ability it belongs to; without the resources nothing is bought.
    [Fact]
    public void TalentWindowSellsTalentsForResourcesAndUnlocksTheirAbility()
    {
        var scene = StartGame();
        var spider = scene.Resolve<SpiderEntity>();
        var wallet = scene.Resolve<PlayerWalletEntity>();
        var ore = DataAssets.Load<DraggingResourceDescription>("Level/Resources/Ore").ResourceTag;
        wallet[ore] = 9;
        Dock(scene);
        Press("<Keyboard>/c");
        Assert.True(Run(() => Object.FindObjectOfType<TalentWindow>() != null));

        Buy("Player/Talents/SpiderPlating");
        Assert.Equal(125, spider.HealthInternal.Max);
        Buy("Player/Talents/Bombs");
        Assert.True(DataAssets.Load<BombDescription>("Player/Abilities/Bomb").IsUnlocked);
        Assert.Equal(2, wallet[ore]);
        Buy("Player/Talents/DocStation");
        Assert.False(DataAssets.Load<DocStationDescription>("Player/Abilities/DocStation").IsUnlocked);
        Assert.Equal(2, wallet[ore]);

        Press("<Keyboard>/c");
        Assert.True(Run(() => Object.FindObjectOfType<BombView>() != null));
        Assert.Empty(Engine.Exceptions);
    }

    // Hits on the spider's hub take the relic shield first, then the hull; the hull's death plays the death
    // animation and opens the death screen.
    [Fact]
    public void SpiderShieldTakesHitsBeforeHullAndDeathOpensDeathScreen()
    {
        var scene = StartGame("SpiderArmor");
        var spider = scene.Resolve<SpiderEntity>();
        var hub = Object.FindObjectOfType<HubContactReceiver>();
        var enemy = new Enemy();
        Assert.Equal(20, spider.Shield.Max);

        enemy.Damage(hub.GetReceiver(hub.transform.position), 15, spider.Position);
        Assert.Equal(5, spider.Shield.Current);
        Assert.Equal(100, spider.HealthInternal.Current);
        enemy.Damage(hub.GetReceiver(hub.transform.position), 15, spider.Position);
        enemy.Damage(hub.GetReceiver(hub.transform.position), 30, spider.Position);
        Assert.False(spider.Shield.IsAlive);
        Assert.Equal(70, spider.HealthInternal.Current);

        enemy.Damage(hub.GetReceiver(hub.transform.position), 70, spider.Position);
        Assert.True(Run(() => Object.FindObjectOfType<DeathScreenWindow>() != null));
        Assert.Empty(Engine.Exceptions);
    }

    // The camera frames the spider while it is mobile and the pilot once he is out of it, and the aim cursor
    // goes where the mouse points.
    [Fact]
    public void CameraFollowsSpiderStatusAndCursorFollowsAim()
    {
        var scene = StartGame();
        var camera = scene.Resolve<Gameplay.CameraEntity>();
        Assert.Same(DataAssets.Load<Gameplay.SpiderCameraDescription>("SpiderCameraDescription"), camera.CurrentDescription);

        DockAndLeave(scene);
        var pilot = DataAssets.Load<Gameplay.PlayerCameraDescription>("PlayerCameraDescription");
        Assert.Same(pilot, camera.CurrentDescription);
        Assert.True(Run(() => ((Vector2)camera.Camera.transform.position - pilot.CameraPosition).magnitude < 0.2f));

        var point = pilot.CameraPosition + new Vector2(3, -2);
        InputSystem.SetValue("<Mouse>/position", (Vector2)camera.Camera.WorldToScreenPoint(point));
        Program.Step();
        Assert.True((scene.Resolve<CursorEntity>().GetCursorWorldPosition() - point).magnitude < 0.2f);
        Assert.Empty(Engine.Exceptions);
    }

    // Relics bought in the Room reach the runs of their profile after a restart, the shop not shown again: each
    // owned relic gets a HUD icon, its key fires the ability and the icon cools down, the rocket flies at the enemies, the
    // tesla coil's arcs hit those in range and a press during its cooldown is refused, a spider relic gives its stat; another profile's run
    // has none of them.
    [Fact]
    public void BoughtRelicsReachTheRunsOfTheirProfileAndTheirKeysFireThem()
    {
        var save = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        GameStart.Boot(save);
        ChooseInRoom(0);
        Click("Profiles");
        ChooseInRoom(1).AdjustDust(80);
        foreach (var relic in new[] { "Rocket", "DashUp", "DashDown", "ShockWave", "TeslaCoil", "SpiderHull" })
            Click("Cards/" + relic + "/Buy");
        Click("Quit");

        GameStart.Boot(save);
        ChooseInRoom(1);
        var scene = Play();
        var spider = scene.Resolve<SpiderEntity>();
        Assert.Equal(125, spider.HealthInternal.Max);
        var icons = Icons();
        Assert.Equal(5, icons.Count);

        var start = spider.Position.y;
        Press("<Keyboard>/3");
        Assert.True(Run(() => !spider.IsDash && spider.Position.y > start + 7.9f));
        Assert.True(icons[1].fillAmount < 1);

        var shockWave = icons[3];
        Press("<Keyboard>/4");
        Assert.NotNull(Object.FindObjectsOfType<Physics.Triggers.Trigger>().FirstOrDefault(t => t.name.StartsWith("ShockWave")));
        Assert.True(shockWave.fillAmount < 0.1f);
        for (var i = 0; i < 60; i++)
            Program.Step();
        Assert.InRange(shockWave.fillAmount, 0.02f, 0.1f);

        var foe = scene.Resolve<FoeEntity>();
        var enemies = new[] { -1.3f, 1.3f }.Select(x => (UnitEntity)foe.CreateEnemy(DataAssets.Load<EnemyDescription>("Combat/Enemies/Crawler"),
            spider.Position + new Vector2(x, 0), Array.Empty<Vector3>())).ToList();
        Program.Step();
        Press("<Keyboard>/1");
        Assert.NotNull(Object.FindObjectOfType<Rocket>());
        Press("<Keyboard>/6");
        Assert.True(Run(() => enemies.All(e => e.Health.Current < e.Health.Max), 3));
        var cooling = icons[4].fillAmount;
        Press("<Keyboard>/6");
        Assert.True(icons[4].fillAmount >= cooling);

        BackToRoom();
        Click("Profiles");
        ChooseInRoom(0);
        Play();
        Assert.Empty(Icons());
        Assert.Equal(100, Object.FindObjectOfType<SceneContext>().Container.Resolve<SpiderEntity>().HealthInternal.Max);
        Assert.Empty(Engine.Exceptions);
    }

    // A relic found in the world and brought to the harvester is recorded on the profile, which keeps it after a
    // restart: the shop tier planned on it, not available before, can then be bought in the Room.
    [Fact]
    public void FoundRelicIsRecordedAndOpensTheShopTierPlannedOnIt()
    {
        var save = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        GameStart.Boot(save);
        ChooseInRoom(0).AdjustDust(40);
        Click("Cards/Scanner/Buy");
        var buy = Child(Object.FindObjectOfType<ShopStarter>().transform, "Cards/Scanner/Buy").gameObject;
        Assert.True(GameStart.RunUntil(() => !buy.activeSelf, 5));
        var scene = Play();
        DockAndLeave(scene);
        var world = scene.Resolve<WorldEntity>();
        var hero = scene.Resolve<PlayerEntity>().HeroEntity;
        var relic = new RelicEntity(DataAssets.Load<DraggingRelicDescription>("Level/Relics/BluePrint"), scene.Resolve<InjectedCreatingPrefabsFactory>());
        relic.SetVariants(new System.Collections.Generic.List<DraggingRelicDescription> { DataAssets.Load<DraggingRelicDescription>("Level/Relics/StarMap") });
        relic.Generate(world.CurrentBranch.GetCellPosition(hero.Position) + Vector3Int.right * 2);
        world.LevelResources.Add(relic);
        var hoover = scene.Resolve<PlayerEntity>().GetAbility<ResourceHooverEntity>();
        HoldAt("<Mouse>/rightButton", scene, () => relic.Position, () => hoover.HooverItem == relic);
        hero.Position = Object.FindObjectOfType<Harvest>().transform.position;
        var profile = ProjectContext.Instance.Container.Resolve<ProfileEntityContainer>().ChooseEntity;
        Assert.True(Run(() => profile.LockedGenerationRelics.Contains("StarMap")));
        Assert.DoesNotContain(relic, world.LevelResources);
        BackToRoom();
        Click("Quit");

        GameStart.Boot(save);
        ChooseInRoom(0);
        Click("Cards/Scanner/Buy");
        Assert.Equal(2, DataAssets.Load<ShopRelicElement>("Player/Relics/Scanner").CurrentTier);
        Assert.Equal(0, ProjectContext.Instance.Container.Resolve<ProfileEntityContainer>().ChooseEntity.DustQuantity);
        Assert.Empty(Engine.Exceptions);
    }

    // Unlocked carrier talents spawn the spider's bomb, dock station and drone, and a replicator is built from
    // the construction window for wallet resources, then pays its income.
    [Fact]
    public void UnlockedCarrierAbilitiesSpawnDevicesAndBuildReplicators()
    {
        var scene = StartGame();
        var injector = scene.Resolve<TalentInjector>();
        foreach (var talent in new[] { "Bombs", "DocStation", "Drones", "CombineReplicator" })
            injector.SetTalent(DataAssets.Load<TalentDescription>("Player/Talents/" + talent));
        Assert.True(Run(() => Object.FindObjectOfType<BombView>() && Object.FindObjectOfType<DocStation>()
            && Object.FindObjectOfType<Drone>()));

        var wallet = scene.Resolve<PlayerWalletEntity>();
        var ore = DataAssets.Load<DraggingResourceDescription>("Level/Resources/Ore").ResourceTag;
        wallet[ore] = 10;
        Dock(scene);
        Press("<Keyboard>/b");
        Assert.True(Run(() => Object.FindObjectOfType<ReplicatorUI>()));
        ((UnityEngine.EventSystems.IPointerClickHandler)Object.FindObjectOfType<ReplicatorUI>()).OnPointerClick(null);
        Assert.Equal(6, wallet[ore]);
        var entrance = scene.Resolve<WorldEntity>().CurrentBranch.EnterPosition;
        Assert.Contains(Object.FindObjectsOfType<Animator>(), a => a.name.StartsWith("Replicator")
            && ((Vector2)a.transform.position - (entrance + Vector2.left * 0.5f)).magnitude < 0.01f);
        Assert.True(Run(() => wallet[ore] == 11, 40));

        // Undocking replaces the bomb waiting in the dispenser, and picking the new one closes the dispenser.
        var dispenser = Object.FindObjectsOfType<Animator>().First(a => a.name.StartsWith("BombSpawner"));
        Press("<Keyboard>/g");
        DockAndLeave(scene);
        var bomb = Object.FindObjectOfType<BombView>();
        var gun = Object.FindObjectOfType<DrillGun>();
        // The vacuum's first push takes the bomb from the dispenser and moves it at once.
        Hold("<Keyboard>/d", 8);
        var body = bomb.GetComponent<Rigidbody2D>();
        var spawned = bomb.transform.position;
        var firstPush = default(Vector3?);
        HoldAt("<Mouse>/rightButton", scene, () => spawned, () => (firstPush ??= body.isKinematic ? null : bomb.transform.position) != null);
        Assert.NotEqual(spawned, firstPush);
        HoldAt("<Mouse>/rightButton", scene, () => bomb.transform.position, () => gun.HooverItem != null);
        Assert.False(dispenser.GetBool("Open"));
        Assert.Empty(Engine.Exceptions);
    }

    // The home base takes hits through its dome, less its armor, and its death opens the death screen.
    [Fact]
    public void HubTakesHitsAndItsDeathOpensDeathScreen()
    {
        var scene = StartGame();
        var world = scene.Resolve<WorldEntity>();
        var hub = world.CurrentHub;
        var dome = Object.FindObjectOfType<HubView>().GetComponentInChildren<HubContactReceiver>();
        var broken = false;
        world.OnBreakCurrentHub += () => broken = true;

        new Enemy().Damage(dome.GetReceiver(dome.transform.position), 52, dome.transform.position);
        Assert.Equal(250, hub.Health.Current);
        new Enemy().Damage(dome.GetReceiver(dome.transform.position), 300, dome.transform.position);
        Assert.True(hub.IsDestroyed && broken);
        Assert.True(Run(() => Object.FindObjectOfType<DeathScreenWindow>() != null));
        Assert.Empty(Engine.Exceptions);
    }

    private class Enemy : IHealthTransmitter
    {
        public string Name => "Enemy";

        public TeamTag Team => null;
    }

    /// <summary>
    /// Clicks the talent's icon twice, as the player does: the first click selects it, the second buys it.
    /// </summary>
    internal static void Buy(string talent)
    {
        var description = DataAssets.Load<TalentDescription>(talent);
        var icon = Object.FindObjectsOfType<TalentIconUI>().First(i => i.Talent == description);
        icon.InvokeSelectEvent();
        icon.InvokeSelectEvent();
    }

    /// <summary>
    /// Boots, chooses a new profile that has been through the tutorials, buys the first tier of the relics named with their
    /// cards' Buy buttons in its Room, and plays.
    /// </summary>
    internal static DiContainer StartGame(params string[] relics)
    {
        GameStart.Boot();
        ChooseInRoom(0).AdjustDust(100);
        foreach (var relic in relics)
            Click("Cards/" + relic + "/Buy");
        return Play();
    }

    /// <summary>
    /// In the profile window (a key leaves the notice for it), creates the slot's profile if it is new, one that has been
    /// through the tutorials, and chooses it; its Room shows, and the relic cards there are drawn from the profile 50 ms
    /// later.
    /// </summary>
    private static ProfileEntity ChooseInRoom(int slot)
    {
        Assert.True(GameStart.RunUntil(() =>
        {
            if (Object.FindObjectOfType<ChooseProfileWindow>() is { } window && window.GetComponent<Window>().IsFocus)
                return true;
            Engine.PressKey(KeyCode.Space);
            return false;
        }, 5));
        var element = Object.FindObjectOfType<ChooseProfileWindow>().GetComponentsInChildren<ChooseProfileElement>()[slot];
        var profiles = ProjectContext.Instance.Container.Resolve<ProfileEntityContainer>();
        if (profiles.GetProfiles()[slot] == null)
        {
            Click(Child(element.transform, "Create").GetComponent<Button>());
            Click("RegisterPanel/Submit");
            profiles.GetProfiles()[slot].Tutorials.AddRange(ProjectContext.Instance.Container.Resolve<TutorialSettings>().Tutorials.Select(t => t.Id));
        }
        Click(Child(element.transform, "Choose").GetComponent<Button>());
        var drawn = System.Diagnostics.Stopwatch.StartNew();
        Assert.True(GameStart.RunUntil(() => drawn.ElapsedMilliseconds > 300 && Object.FindObjectOfType<ShopStarter>(), 5));
        return profiles.ChooseEntity;
    }

    /// <summary>
    /// Leaves the run for the menu as the player does (a key closes the controls shown at its start, escape pauses it, and
    /// the pause's Menu loads the menu), and waits for the Room that the menu shows for the chosen profile.
    /// </summary>
    internal static void BackToRoom()
    {
        Assert.True(GameStart.RunUntil(() =>
        {
            var focused = Object.FindObjectsOfType<Window>().FirstOrDefault(w => w.IsFocus)?.ID;
            if (focused != "Pause")
                Engine.PressKey(focused == "Controls" ? KeyCode.Space : KeyCode.Escape);
            return focused == "Pause";
        }, 5));
        Click("Menu");
        Assert.True(GameStart.RunUntil(() => Object.FindObjectOfType<ShopStarter>() && !ProjectContext.Instance.Container.Resolve<LoadSceneEntity>().IsLoading, 10));
    }

    /// <summary>
    /// Clicks the Room's Play and waits for the Game scene's session and the end of the loading.
    /// </summary>
    private static DiContainer Play()
    {
        Click("Play");
        var project = ProjectContext.Instance.Container;
        Assert.True(Run(() => project.Resolve<SessionEntitiesInitable>().IsInited && !project.Resolve<LoadSceneEntity>().IsLoading, 15));
        return Object.FindObjectOfType<SceneContext>().Container;
    }

    /// <summary>
    /// Clicks the shown button of that path (under a shown window) as the player does.
    /// </summary>
    private static void Click(string path)
    {
        var found = Object.FindObjectsOfType<Window>().Select(w => Child(w.transform, path)).FirstOrDefault(b => b && b.gameObject.activeInHierarchy);
        Assert.True(found, "No shown button " + path);
        Click(found.GetComponent<Button>());
    }

    private static void Click(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy && button.interactable);
        button.onClick.Invoke();
        Program.Step();
    }

    private static System.Collections.Generic.List<Image> Icons() =>
        Object.FindObjectOfType<AbilitiesHolder>().transform.Cast<Transform>().First(t => t.name == "Panel").Cast<Transform>()
            .Select(t => Child(t, "Icon").GetComponent<Image>()).ToList();

    internal static void Dock(DiContainer scene)
    {
        var spider = scene.Resolve<SpiderEntity>();
        Assert.True(Run(() => spider.CurrentStatus == SpiderEntity.SpiderStatus.CanDocking));
        Press("<Keyboard>/f");
        Assert.True(Run(() => spider.CurrentStatus == SpiderEntity.SpiderStatus.Immobilized));
    }

    private static void DockAndLeave(DiContainer scene)
    {
        Dock(scene);
        Press("<Keyboard>/t");
        Assert.True(Run(() => scene.Resolve<PlayerEntity>().IsInputSubscribed));
    }

    /// <summary>
    /// Points the mouse at the world point (followed as the camera moves), then holds the control until the condition holds.
    /// </summary>
    private static void HoldAt(string control, DiContainer scene, Func<Vector2> point, Func<bool> until)
    {
        var camera = scene.Resolve<Gameplay.CameraEntity>().Camera;
        var cursor = scene.Resolve<CursorEntity>();
        bool Aim()
        {
            InputSystem.SetValue("<Mouse>/position", (Vector2)camera.WorldToScreenPoint(point()));
            return (cursor.GetCursorWorldPosition() - point()).magnitude < 0.05f;
        }
        Assert.True(Run(Aim));
        InputSystem.Press(control);
        var done = Run(() => Aim() & until());
        InputSystem.Release(control);
        Program.Step();
        Assert.True(done);
    }

    private static UnityEngine.Tilemaps.Tilemap Collision() =>
        Object.FindObjectsOfType<UnityEngine.Tilemaps.Tilemap>().First(t => t.name == "WorldCollision");

    private static Vector2 CellCenter(Vector3Int cell) => Collision().GetCellCenterWorld(cell);

    /// <summary>
    /// The resource block (not a relic) nearest to a point that the drill reaches from open ground in its row, through plain blocks
    /// only, and where the hero stands for it (the gun barrel in the open cell).
    /// </summary>
    private static (BlockEntity Block, Vector2 Stand) ResourceBlockInReach(WorldEntity world, Vector2 from)
    {
        var branch = world.CurrentBranch;
        var center = branch.GetCellPosition(from);
        for (var r = 1; r < 60; r++)
            for (var x = -r; x <= r; x++)
                for (var y = -r; y <= r; y++)
                {
                    if (!branch.TryGetBlock(center + new Vector3Int(x, y, 0), out var block, true) || !block.ContainsResource || block.Resource is DraggingRelicDescription)
                        continue;
                    foreach (var side in new[] { Vector3Int.left, Vector3Int.right })
                        for (var d = 1; d <= 3; d++)
                        {
                            var open = block.BlockPosition + side * d;
                            if (!Collision().HasTile(open))
                                return (block, CellCenter(open) + (Vector2)(Vector3)side * 0.3f);
                            if (!branch.TryGetBlock(open, out var between, true) || between.ContainsResource)
                                break;
                        }
                }
        throw new InvalidOperationException("No resource block in reach near " + from);
    }

    private static bool Run(Func<bool> condition, double seconds = 10) =>
        GameStart.RunUntil(() =>
        {
            PlayStates();
            return condition();
        }, seconds);

    private static void Press(string control) => Hold(control, 1);

    private static void Hold(string control, int frames)
    {
        InputSystem.Press(control);
        for (var i = 0; i < frames; i++)
            Program.Step();
        InputSystem.Release(control);
        Program.Step();
    }

    // The dash end state plays once both dash flags of a spider animator are down again (data/animations.json plays
    // states sent by triggers only).
    private static readonly System.Collections.Generic.HashSet<Animator> Dashing = new System.Collections.Generic.HashSet<Animator>();

    private static void PlayStates()
    {
        foreach (var animator in Object.FindObjectsOfType<Animator>())
            if (animator.GetBool("DashDown") || animator.GetBool("DashUp"))
                Dashing.Add(animator);
            else if (Dashing.Remove(animator))
                ScriptableObject.CreateInstance<StateMachineBroadcaster>().OnStateExit(animator, new AnimatorStateInfo("Dash_End"), 0);
    }

    private static Transform Child(Transform parent, string path)
    {
        foreach (var name in path.Split('/'))
            parent = parent ? parent.Cast<Transform>().FirstOrDefault(child => child.name == name) : null;
        return parent;
    }
}
