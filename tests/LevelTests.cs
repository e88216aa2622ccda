using System.Collections.Generic;
using System.Linq;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// The generated world and the level, driven through the game's start with the world of data/: tiers Down1,
/// Mid and Up1; Mid holds two medium cave branches (one with the Grotto wow location, the other with the Vault wow room)
/// and the FirstLetter and Stranger story rooms.
/// </summary>
public class LevelTests
{
    // At session start the world is generated from data/ and built into the tilemaps: every layout code has its
    // tile, every cell of an ore cluster is a block holding ore, a relic sits in a block, and the tier holds its wow
    // location and story room.
    [Fact]
    public void TheWorldIsGeneratedFromTheDataWhenTheSessionStarts()
    {
        var game = StartGame();
        var wall = game.Resolve<WorldEntity>().Wall;

        Assert.Equal(new[] { "Down1", "Mid", "Up1" }, wall.Tiers.Select(t => t.TierDescription.name));
        Assert.Same(wall.Tiers[1], wall.CurrentTier);
        Assert.Equal(2, wall.CurrentTier.Branches.OfType<StoryDungeonBranchEntity>().Count());
        var caves = Caves(wall);
        Assert.Equal(2, caves.Count);
        Assert.All(caves, c => Assert.True(c.IsContainsWowContent));
        foreach (var cave in caves)
        {
            var biome = cave.BiomeDescription;
            var tiles = new Dictionary<byte, BlockDescription>
                { [1] = biome.UnbreakableBlock, [4] = biome.FirstBlock, [5] = biome.SecondBlock, [6] = biome.ThirdBlock };
            foreach (var (cell, code) in Layout(cave))
            {
                if (tiles.TryGetValue(code, out var block))
                {
                    Assert.True(cave.TryGetBlock(cell, out _) && wall.Tilemap.HasTile(cell));
                    Assert.Same(block.BlockTile, Decoration.GetTile(cell));
                }
                else if (code == 9) // open, but for the walls of a wow room built over the cave
                    Assert.Equal(cave.TryGetBlock(cell, out _), wall.Tilemap.HasTile(cell));
            }

            // Every room is one of the biome's rooms of the size that the cave rolled.
            Assert.All(cave.BiomeMetadata.Rooms, r => Assert.Contains(biome[cave.BiomeMetadata.SizeTag].Rooms, d => d.Name == r.GridName));

            var start = cave.GetCellPosition(cave.StartPosition);
            var clusters = cave.BiomeMetadata.Zones.SelectMany(z => z.Resources).SelectMany(r => r.Positions).ToList();
            Assert.NotEmpty(clusters);
            Assert.All(clusters, p => Assert.True(cave.TryGetBlock(start + (Vector3Int)p, out var b) && b.ContainsResource));
            var ore = Blocks(cave).Where(x => x.Block.ContainsResource && x.Block.Resource is not DraggingRelicDescription);
            Assert.Equal(cave[biome.BaseResType.ResourceTag] + cave[biome.RareResType.ResourceTag], ore.Sum(x => x.Block.ResourcesCount));
        }
        Assert.Contains(caves, c => c.IsContainsRelic && c.TryGetBlock(c.RelicPosition, out var b) && b.Resource is DraggingRelicDescription);
        Assert.Empty(Engine.Exceptions);
    }

    // Crossing the line above leaves Mid (its branches and loose items go) and builds Up1 with the clouds at its
    // border; crossing back builds Mid again from its metadata, where a block broken before stays broken.
    [Fact]
    public void CrossingATierLineDisposesTheOldTierAndBuildsTheNext()
    {
        var game = StartGame();
        var world = game.Resolve<WorldEntity>();
        var wall = world.Wall;
        var mid = wall.CurrentTier;
        var cave = Caves(wall)[0];
        var (cell, block) = Blocks(cave).First(x => x.Block.IsBreakable && !x.Block.ContainsResource);
        block.TakeDamage(block.MaxHealth, cave.EnterPosition);

        var hero = Hero(game);
        Cross(hero, wall.TierUpLine, 1);
        Assert.True(GameStart.RunUntil(() => wall.CurrentTier == wall.Tiers[2] && wall.Tiers[2].Branches.Count == 1, 5));
        Assert.False(mid.IsInited);
        Assert.Empty(mid.Branches);
        Assert.Empty(world.LevelResources);
        Assert.NotNull(GameObject.Find("CloudBorder(Clone)"));

        Cross(hero, wall.TierDownLine, -1);
        // Back in Mid: the story rooms' ore, the wow location's relic and the wow room's key lie there again.
        Assert.True(GameStart.RunUntil(() => wall.CurrentTier == mid && world.LevelResources.Count == 8, 10));
        Assert.False(Caves(wall).Single(c => c.StartPosition == cave.StartPosition).TryGetBlock(cell, out _));
        Assert.Null(GameObject.Find("CloudBorder(Clone)"));
        Assert.Empty(Engine.Exceptions);
    }

    // Every frame the wall column is drawn around the hero, the branch with the nearest entrance becomes the
    // current one, and the fog lifts around the hero (the void pocket the hero stands in is uncovered).
    [Fact]
    public void EachFrameTheWallFollowsTheHeroTheNearestEntranceIsCurrentAndTheFogLifts()
    {
        var game = StartGame();
        var wall = game.Resolve<WorldEntity>().Wall;
        var lowest = wall.CurrentTier.Branches[0];
        var wallCell = new Vector3Int(wall.WallX, lowest.GetCellPosition(lowest.EnterPosition).y - 12);
        Assert.NotSame(lowest, wall.CurrentBranch);
        Assert.False(Decoration.HasTile(wallCell));

        var hero = Hero(game);
        hero.Position = lowest.EnterPosition + Vector2.left * 2;
        Engine.RunFrames(2);
        Assert.Same(lowest, wall.CurrentBranch);
        Assert.Same(wall.CurrentTier.TierDescription.WallTile, Decoration.GetTile(wallCell));

        var pocket = lowest.GetCellPosition(lowest.StartPosition) + (Vector3Int)lowest.BiomeMetadata.Zones
            .Where(z => z.Voids.Positions != null).SelectMany(z => z.Voids.Positions).First();
        Assert.True(Decoration.HasTile(pocket));
        hero.Position = wall.Tilemap.GetCellCenterWorld(pocket);
        Engine.RunFrames(2);
        Assert.False(Decoration.HasTile(pocket));

        // In Down1, the lowest tier, the wall is drawn down to its lower border around a hero near it.
        Cross(hero, wall.TierDownLine, -1);
        Assert.True(GameStart.RunUntil(() => wall.CurrentTier == wall.Tiers[0], 5));
        var bottom = new Vector3Int(wall.WallX, wall.Tiers[0].Borders.x);
        hero.Position = wall.Tilemap.GetCellCenterWorld(bottom + new Vector3Int(-3, 5));
        Engine.RunFrames(2);
        Assert.Same(wall.Tiers[0].TierDescription.WallTile, Decoration.GetTile(bottom));
        Assert.Empty(Engine.Exceptions);
    }

    // A block broken as the drill breaks it opens its cell in the layout (9), leaves the tilemaps, takes its ore
    // out of the branch's remaining ore and drops it into the level; radius damage breaks every breakable block in the
    // circle, leaves the unbreakable ones and hands back the loot.
    [Fact]
    public void BrokenBlocksOpenTheirCellsAndDropTheirOre()
    {
        var game = StartGame();
        var world = game.Resolve<WorldEntity>();
        var cave = world.CurrentBranch;
        var start = cave.GetCellPosition(cave.StartPosition);
        var (cell, block) = Blocks(cave).First(x => x.Block.ContainsResource && x.Block.Resource is not DraggingRelicDescription);
        var (tag, ore, left, loose) = (block.Resource.ResourceTag, block.ResourcesCount, cave[block.Resource.ResourceTag], world.LevelResources.Count);

        block.TakeDamage(block.MaxHealth, cave.EnterPosition, b => world.LevelResources.AddRange(b.GetResource(cave.EnterPosition)));
        Assert.Equal(9, cave.BiomeMetadata.Blocks[cell.x - start.x, cell.y - start.y]);
        Assert.False(world.Wall.Tilemap.HasTile(cell) || Decoration.HasTile(cell));
        Assert.Equal(left - ore, cave[tag]);
        Assert.Equal(ore, world.LevelResources.Count - loose);

        var center = Blocks(cave).First(x => x.Block.IsBreakable && x.Cell.x - start.x >= 4).Cell;
        var inRadius = Blocks(cave).Where(x => (x.Cell - center).sqrMagnitude <= 4).ToList();
        var breakable = inRadius.Where(x => x.Block.IsBreakable).ToList();
        var loot = breakable.Sum(x => x.Block.ContainsResource ? x.Block.ResourcesCount : 0);
        var dropped = cave.DestroyPerRadius(out var hit, world.Wall.Tilemap.GetCellCenterWorld(center), 2, false, 1000);
        Assert.Equal(breakable.Select(x => x.Cell).OrderBy(c => c.x).ThenBy(c => c.y), hit.OrderBy(c => c.x).ThenBy(c => c.y));
        Assert.All(inRadius, x => Assert.Equal(!x.Block.IsBreakable, cave.TryGetBlock(x.Cell, out _)));
        Assert.Equal(loot, dropped.Count);
        Assert.Empty(Engine.Exceptions);
    }

    // The story rooms' ore, the wow location's relic and the wow room's key lie in their rooms; the relic, once
    // scrapped, leaves the room's display; the hero breaks into the wow room and takes the key, which the profile
    // counts; the hero reads the letter of the story room, the note is stored, and a world generated for that profile
    // has no letter room any more.
    [Fact]
    public void StoryRoomsAndWowLocationsArePlacedAndTheirLootAndLetterTaken()
    {
        var game = StartGame();
        var world = game.Resolve<WorldEntity>();
        var profile = game.Resolve<ProfileEntityContainer>().ChooseEntity;
        Assert.Equal(6, world.LevelResources.Count(r => r.Description.name == "Ore"));
        var crown = world.GetRelic(DataAssets.Load<DraggingRelicDescription>("Level/Relics/Crown"));
        var shown = Child(Object.FindObjectOfType<RelicVisible>().transform, "Relic").GetComponent<SpriteRenderer>();
        Assert.True(shown.enabled);
        game.Resolve<ScrapProvider>().NotifyScrap(crown);
        Assert.False(shown.enabled);
        Assert.True(Caves(world.Wall).Single(c => c.BiomeMetadata.IsContainsWowLocation).BiomeMetadata.IsPickupingWowLocationResource);

        var hero = Hero(game);
        var vault = Caves(world.Wall).Single(c => c.BiomeMetadata.RoomLocationIndex >= 0);
        var key = world.LevelResources.OfType<KeyEntity>().Single();
        var cover = Child(Object.FindObjectsOfType<FadeRoomBackground>().Single(r => r.name.StartsWith("VaultRoom")).transform, "Cover")
            .GetComponent<SpriteRenderer>();
        Assert.True(vault.TryGetBlock(vault.GetCellPosition(vault.ExitPosition), out var door) && cover.enabled);
        door.TakeDamage(door.MaxHealth, vault.ExitPosition);
        Assert.False(cover.enabled);
        hero.Position = key.Position;
        Engine.RunFrames(3);
        Press("<Keyboard>/e");
        Assert.Equal(1, profile.KeyQuantity);
        Assert.True(vault.BiomeMetadata.IsPickupingWowLocationResource);

        hero.Position = Child(Object.FindObjectOfType<LetterTrigger>().transform, "Zone").position;
        Engine.RunFrames(3);
        Press("<Keyboard>/e");
        Assert.True(GameStart.RunUntil(() => profile.LastNoteKeys.Contains("Notes/FirstLetter"), 5));

        var next = DataAssets.Load<WorldDescription>("WorldDescription").CreateMetadata(profile).Result;
        Assert.DoesNotContain("Notes/FirstLetter", next.Tiers.SelectMany(t => t.Rooms).Select(r => r.NoteKey));
        Assert.Empty(Engine.Exceptions);
    }

    // The tier's sky wears the session's weather; as the camera follows the moving spider, the tier line's clouds
    // drift at their parallax speed (0.5, sideways only) and the far background follows the camera's height (0.8).
    [Fact]
    public void ParallaxAndWeatherVisualsFollowTheCameraAndTheWeather()
    {
        var game = StartGame();
        var parallax = Object.FindObjectsOfType<TierParallax>().Single();
        Assert.Equal("Sky" + parallax.CurrentWeather, Child(parallax.transform, "Panel/Sky").GetComponent<SpriteRenderer>().sprite.name);

        Engine.Step();
        var camera = Camera.main.transform;
        var clouds = Child(game.Resolve<WorldEntity>().Wall.TierUpLine.transform, "Clouds");
        var background = GameObject.Find("LevelBackground").transform;
        var (camera0, clouds0, background0) = (camera.position, clouds.position, background.position);
        game.Resolve<SpiderEntity>().Position += new Vector2(6, 8);
        Engine.RunFrames(120);
        var moved = camera.position - camera0;
        Assert.True(moved.x > 3 && moved.y > 3);
        Assert.InRange(clouds.position.x - clouds0.x, moved.x * 0.5f - 0.05f, moved.x * 0.5f + 0.05f);
        Assert.Equal(clouds0.y, clouds.position.y);
        Assert.InRange(background.position.y - background0.y, moved.y * 0.8f - 0.05f, moved.y * 0.8f + 0.05f);
        Assert.Empty(Engine.Exceptions);
    }

    // The spider docked at a cave's entrance (its drill opens it) stands still, so the seismic-wave relic breaks
    // the blocks around it; the radar, bought in the talents window, marks live ore blocks in range of the hero; the
    // scanner reports the branch's size, anomalies and resources at relic tier 3.
    [Fact]
    public void RelicToolsBreakMarkAndReportTheBlocksAroundThem()
    {
        var game = StartGame();
        var world = game.Resolve<WorldEntity>();
        var cave = Caves(world.Wall)[1];
        var hero = Hero(game);
        var spider = game.Resolve<SpiderEntity>();
        Dock(game, cave);

        var seismic = DataAssets.Load<SeismicGeneratorShopAbilityDescription>("SeismicGeneratorShopAbilityDescription");
        seismic.Relic.CurrentTier = 1;
        var radius = (int)seismic.Relic.GetValue(seismic.RadiusTag);
        var around = Blocks(cave).Where(x => x.Block.IsBreakable && (x.Cell - cave.GetCellPosition(spider.Position)).sqrMagnitude <= radius * radius)
            .Select(x => x.Cell).ToList();
        Assert.NotEmpty(around);
        Assert.True(GameStart.RunUntil(() => around.All(c => !cave.TryGetBlock(c, out _)), 10));

        var ore = world.Wall.Tilemap.GetCellCenterWorld(Blocks(cave).First(x => x.Block.ContainsResource).Cell);
        var radar = DataAssets.Load<ResourceRadarDescription>("Player/Abilities/ResourceRadar");
        Buy(game, "Player/Talents/ResourceRadar", 3);
        hero.Position = ore;
        Engine.RunFrames(2);
        var marks = Object.FindObjectsOfType<ResourceRadarWave>().Select(w => (Vector2)w.transform.position).ToList();
        Assert.Contains((Vector2)ore, marks);
        Assert.All(marks, m => Assert.True((m - hero.Position).magnitude < radar.Range + 1
            && cave.TryGetBlock(cave.GetCellPosition(m), out var b) && b.ContainsResource));

        DataAssets.Load<ShopRelicElement>("Player/Relics/Scanner").CurrentTier = 3;
        game.Resolve<PlayerEntity>().ActivateAbility("Scanner");
        var scan = Object.FindObjectOfType<ScannerResultView>();
        Assert.Equal("Scanner/Medium", scan.SizeTermId);
        Assert.Equal((cave.IsContainsRelic ? 1 : 0) + (cave.IsContainsWowContent ? 1 : 0), scan.AnomalyQuantity);
        var biome = cave.BiomeDescription;
        Assert.Equal(cave[biome.BaseResType.ResourceTag] + cave[biome.RareResType.ResourceTag], scan.ResourcesQuantity);
        Assert.Empty(Engine.Exceptions);
    }

    // The seismic generator, bought in the talents window while docked, waits in its spawner on the spider; the
    // hero vacuums it out, carries it into the cave and drops it there, and its wave breaks the blocks around it.
    [Fact]
    public void TheSeismicGeneratorIsBoughtCarriedIntoTheCaveAndBreaksTheBlocksAroundIt()
    {
        var game = StartGame();
        var cave = Caves(game.Resolve<WorldEntity>().Wall)[1];
        Dock(game, cave);
        Buy(game, "Player/Talents/SeismicGenerator", 4);
        Assert.True(GameStart.RunUntil(() => Object.FindObjectOfType<SeismicGenerator>() != null, 5));
        var generator = Object.FindObjectOfType<SeismicGenerator>().transform;
        Press("<Keyboard>/t");
        Assert.True(GameStart.RunUntil(() => game.Resolve<PlayerEntity>().IsInputSubscribed, 5));

        // The mouse points at the generator until the gun aims there.
        var gun = Object.FindObjectOfType<DrillGun>();
        var camera = game.Resolve<Gameplay.CameraEntity>().Camera;
        Assert.True(GameStart.RunUntil(() =>
        {
            InputSystem.SetValue("<Mouse>/position", (Vector2)camera.WorldToScreenPoint(generator.position));
            return (Hero(game).Position + gun.GunDirection - (Vector2)generator.position).magnitude < 0.05f;
        }, 5));
        // The vacuum's first push takes it from its spawner and moves it at once.
        var body = generator.GetComponent<Rigidbody2D>();
        var spawned = generator.position;
        InputSystem.Press("<Mouse>/rightButton");
        Assert.True(GameStart.RunUntil(() => !body.isKinematic, 5));
        Assert.NotEqual(spawned, generator.position);
        Assert.True(GameStart.RunUntil(() => gun.HooverItem != null, 5));
        InputSystem.Release("<Mouse>/rightButton");
        Hero(game).Position = cave.EnterPosition + Vector2.right * 5;
        Engine.RunFrames(2);
        var blocks = Blocks(cave).Where(x => x.Block.IsBreakable).Select(x => x.Cell).ToList();
        Press("<Mouse>/leftButton");
        Assert.Null(gun.HooverItem);
        Assert.False(generator.GetComponent<SeismicGenerator>().IntoTheSpider);

        var range = DataAssets.Load<SeismicGeneratorDescription>("Player/Abilities/SeismicGenerator").Range;
        // The wave waits out its particle's lifetime in real time, the generator wears out in game time: frames are paced
        // so that the wave lands before the generator's lifetime ends.
        Assert.True(GameStart.RunUntil(() =>
        {
            System.Threading.Thread.Sleep(5);
            return blocks.Any(c => !cave.TryGetBlock(c, out _));
        }, 20));
        Assert.All(blocks.Where(c => !cave.TryGetBlock(c, out _)),
            c => Assert.True((c - cave.GetCellPosition(generator.position)).sqrMagnitude <= range * range));

        // Leaving the run while the generator lies in the cave stops its timers without an exception.
        PlayerTests.BackToRoom();
        Assert.Empty(Engine.Exceptions);
    }

    // A relic drilled out of a cave, vacuumed and carried walking into the spider's harvester from either side
    // (from the left the relic, held ahead, meets the harvester before the gun does) is recorded on the profile, and a world
    // generated for that profile holds it no more.
    [Fact]
    public void ARelicCarriedIntoTheHarvesterIsRecordedAndNotGeneratedAgain()
    {
        var game = StartGame();
        var world = game.Resolve<WorldEntity>();
        var profile = game.Resolve<ProfileEntityContainer>().ChooseEntity;
        Dock(game, Caves(world.Wall)[1]);
        Press("<Keyboard>/t");
        Assert.True(GameStart.RunUntil(() => game.Resolve<PlayerEntity>().IsInputSubscribed, 5));
        var harvester = (Vector2)Object.FindObjectOfType<Harvest>().transform.position;
        var side = 1;
        var found = new List<string>();
        foreach (var cave in Caves(world.Wall).Where(c => c.IsContainsRelic))
        {
            Assert.True(cave.TryGetBlock(cave.RelicPosition, out var block));
            block.TakeDamage(block.MaxHealth, cave.EnterPosition, b => world.LevelResources.AddRange(b.GetResource(cave.EnterPosition)));
            var relic = world.LevelResources.Single(r => r.Description == block.Resource);
            Carry(game, relic, harvester, side *= -1);
            found.Add(relic.Relic.name);
        }
        Assert.Equal(2, found.Intersect(profile.LockedGenerationRelics).Count());
        var next = DataAssets.Load<WorldDescription>("WorldDescription").CreateMetadata(profile).Result;
        Assert.Empty(found.Intersect(next.Tiers.SelectMany(t => t.Biomes).SelectMany(b => b.Zones).Select(z => z.RelicName)));
        Assert.Empty(Engine.Exceptions);
    }

    // The Vault key is no loot for the gun: the right button held at it from 2 leaves it lying, and e in its zone
    // takes it onto the profile, which keeps it after a restart.
    [Fact]
    public void TheVaultKeyIsLeftByTheGunAndTakenWithE()
    {
        var save = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
        var game = StartGame(save);
        var world = game.Resolve<WorldEntity>();
        var key = world.LevelResources.OfType<KeyEntity>().Single();
        Dock(game, Caves(world.Wall).Single(c => c.BiomeMetadata.RoomLocationIndex >= 0));
        Press("<Keyboard>/t");
        Assert.True(GameStart.RunUntil(() => game.Resolve<PlayerEntity>().IsInputSubscribed, 5));
        var hero = Hero(game);
        hero.Position = key.Position + Vector2.left * 2;
        var camera = game.Resolve<Gameplay.CameraEntity>().Camera;
        InputSystem.Press("<Mouse>/rightButton");
        for (var frame = 0; frame < 60; frame++)
        {
            InputSystem.SetValue("<Mouse>/position", (Vector2)camera.WorldToScreenPoint(key.Position));
            Engine.Step();
        }
        InputSystem.Release("<Mouse>/rightButton");
        Assert.True(key.View && world.LevelResources.Contains(key));
        Assert.Empty(game.Resolve<PlayerEntity>().GetAbility<ResourceHooverEntity>().Storage);

        hero.Position = key.Position;
        Engine.RunFrames(3);
        Press("<Keyboard>/e");
        Assert.Equal(1, game.Resolve<ProfileEntityContainer>().ChooseEntity.KeyQuantity);
        Application.Quit();
        Assert.Equal(1, GameStart.Boot(save).Resolve<ProfileEntityContainer>().GetFirstProfile().KeyQuantity);
        Assert.Empty(Engine.Exceptions);
    }

    // The end game changes tier Down1 from then on: the hero walks into the endgame zone, and when Down1 is built
    // again its core chamber has lost the core-finding trigger and the zone's collider is solid, on the Tilemap layer.
    [Fact]
    public void AfterTheEndGameTheCoreChamberAndTheEndgameZoneAreChanged()
    {
        var game = StartGame();
        var wall = game.Resolve<WorldEntity>().Wall;
        var hero = Hero(game);
        Cross(hero, wall.TierDownLine, -1);
        Assert.True(GameStart.RunUntil(() => Object.FindObjectOfType<EndgameTrigger>() != null, 10));
        var zone = Object.FindObjectOfType<EndgameTrigger>().GetComponent<Collider2D>();
        Assert.True(Object.FindObjectOfType<CoreFindingTrigger>() && zone.isTrigger && zone.gameObject.layer == 0);

        hero.Position = zone.transform.position;
        Engine.RunFrames(3);
        Assert.True(game.Resolve<ProfileEntityContainer>().ChooseEntity.IsEndGame);
        Cross(hero, wall.TierUpLine, 1);
        Assert.True(GameStart.RunUntil(() => Object.FindObjectOfType<EndgameTrigger>() == null, 10));
        Cross(hero, wall.TierDownLine, -1);
        Assert.True(GameStart.RunUntil(() => Object.FindObjectOfType<EndgameTrigger>() != null, 10));
        Engine.Step();
        zone = Object.FindObjectOfType<EndgameTrigger>().GetComponent<Collider2D>();
        Assert.True(Object.FindObjectOfType<CoreView>() && !Object.FindObjectOfType<CoreFindingTrigger>());
        Assert.True(!zone.isTrigger && zone.gameObject.layer == LayerMask.NameToLayer("Tilemap"));
        Assert.Empty(Engine.Exceptions);
    }

    // The rules generation rests on: a tier's branches and story rooms are stacked one above the other with the tier's
    // gap between them, and relics the profile already holds are not generated again.
    [Fact]
    public void GenerationStacksTheBranchesAndLeavesOutRelicsTheProfileHolds()
    {
        GameStart.Boot();
        var world = DataAssets.Load<WorldDescription>("WorldDescription");
        var profile = new ProfileEntity("Holder", 0);
        profile.LockedGenerationRelics.AddRange(new[] { "Gear", "StarMap", "Compass", "Lantern", "Idol", "Crown" });
        var tiers = world.CreateMetadata(profile).Result.Tiers;

        foreach (var tier in tiers)
        {
            var gap = world.Tiers.Single(t => t.name == tier.Name).DistanceBetweenCaves;
            var spans = tier.Biomes.Select(b => (b.StartHeight, b.Size.y)).Concat(tier.Rooms.Select(r => (r.StartHeight, r.RoomData.Size.y)))
                .OrderBy(x => x.StartHeight).ToList();
            Assert.All(spans.Zip(spans.Skip(1)), x => Assert.True(x.First.StartHeight + x.First.y + gap <= x.Second.StartHeight));
        }
        var biomes = tiers.SelectMany(t => t.Biomes).ToList();
        Assert.Equal(5, biomes.Count);
        Assert.Contains(biomes, b => b.IsContainsWowLocation);
        Assert.All(biomes, b => Assert.True(!b.IsContainsRelic && string.IsNullOrEmpty(b.WowLocationRelicName)
            && b.Zones.All(z => string.IsNullOrEmpty(z.RelicName))));
    }

    private static Tilemap Decoration => Object.FindObjectsOfType<Tilemap>().Single(t => t.name == "Decoration");

    /// <summary>
    /// Boots with a new profile past the tutorial (so nothing pauses the level) and starts the Game scene's session.
    /// </summary>
    private static DiContainer StartGame(string save = null)
    {
        var project = GameStart.Boot(save);
        var profiles = project.Resolve<ProfileEntityContainer>();
        profiles.ChooseEntity = profiles.GetProfiles()[profiles.CreateProfile("Miner")];
        foreach (var tutorial in project.Resolve<TutorialSettings>().Tutorials)
            profiles.ChooseEntity.SaveTutorial(tutorial);
        project.Resolve<LoadSceneEntity>().LoadSceneAsync("Game", true);
        Assert.True(GameStart.RunUntil(() => project.Resolve<SessionEntitiesInitable>().IsInited, 30));
        return Object.FindObjectOfType<SceneContext>().Container;
    }

    private static void Press(string control)
    {
        InputSystem.Press(control);
        Engine.Step();
        InputSystem.Release(control);
    }

    /// <summary>
    /// Walks the hero to the cave's entrance and docks the spider there (its drill opens the entrance).
    /// </summary>
    private static void Dock(DiContainer game, DungeonBranchEntity cave)
    {
        var spider = game.Resolve<SpiderEntity>();
        Hero(game).Position = cave.EnterPosition + Vector2.left * 2;
        Assert.True(GameStart.RunUntil(() => game.Resolve<WorldEntity>().CurrentBranch == cave
            && spider.CurrentStatus == SpiderEntity.SpiderStatus.CanDocking, 5));
        Press("<Keyboard>/f");
        Assert.True(GameStart.RunUntil(() => spider.CurrentStatus == SpiderEntity.SpiderStatus.Immobilized
            && !cave.TryGetBlock(cave.GetCellPosition(cave.EnterPosition), out _), 10));
    }

    /// <summary>
    /// With the ore it costs in the wallet, opens the talents window (c, docked), buys the talent as the player does (its
    /// icon clicked twice: select, then buy) and closes the window.
    /// </summary>
    private static void Buy(DiContainer game, string talent, int ore)
    {
        var wallet = game.Resolve<PlayerWalletEntity>();
        var tag = DataAssets.Load<DraggingResourceDescription>("Level/Resources/Ore").ResourceTag;
        wallet[tag] = ore;
        Press("<Keyboard>/c");
        Assert.True(GameStart.RunUntil(() => Object.FindObjectOfType<TalentWindow>() != null, 5));
        var icon = Object.FindObjectsOfType<TalentIconUI>().First(i => i.Talent == DataAssets.Load<TalentDescription>(talent));
        icon.InvokeSelectEvent();
        icon.InvokeSelectEvent();
        Assert.Equal(0, wallet[tag]);
        Press("<Keyboard>/c");
        Assert.True(GameStart.RunUntil(() => Object.FindObjectOfType<TalentWindow>() == null, 5));
    }

    /// <summary>
    /// Vacuums the loose item from 3 to one side (-1 left, 1 right) of it, then walks (d or a, the mouse ahead) from 4 to
    /// that side of the point into it, until the gun holds the item no more.
    /// </summary>
    private static void Carry(DiContainer game, ResourceEntity item, Vector2 point, int side)
    {
        var hero = Hero(game);
        var gun = Object.FindObjectOfType<DrillGun>();
        var camera = game.Resolve<Gameplay.CameraEntity>().Camera;
        var cursor = game.Resolve<CursorEntity>();
        bool Aim(Vector2 at)
        {
            InputSystem.SetValue("<Mouse>/position", (Vector2)camera.WorldToScreenPoint(at));
            return (cursor.GetCursorWorldPosition() - at).magnitude < 0.05f;
        }
        hero.Position = item.Position + Vector2.right * 3 * side;
        InputSystem.Press("<Mouse>/rightButton");
        Assert.True(GameStart.RunUntil(() => Aim(item.Position) && gun.HooverItem != null, 5));
        InputSystem.Release("<Mouse>/rightButton");
        hero.Position = point + Vector2.right * 4 * side;
        var ahead = point + Vector2.left * 9 * side;
        Assert.True(GameStart.RunUntil(() => Aim(ahead), 5));
        var key = side > 0 ? "<Keyboard>/a" : "<Keyboard>/d";
        InputSystem.Press(key);
        Assert.True(GameStart.RunUntil(() => { Aim(ahead); return gun.HooverItem == null; }, 5));
        InputSystem.Release(key);
        Engine.Step();
    }

    private static IUnitEntity Hero(DiContainer game) => game.Resolve<PlayerEntity>().HeroEntity;

    /// <summary>
    /// Walks the hero onto a tier line and on past it (direction 1 up, -1 down).
    /// </summary>
    private static void Cross(IUnitEntity hero, Component line, int direction)
    {
        hero.Position = new Vector2(-3, line.transform.position.y);
        Engine.RunFrames(3);
        hero.Position += Vector2.up * 2 * direction;
        Engine.RunFrames(3);
    }

    private static Transform Child(Transform parent, string path)
    {
        foreach (var name in path.Split('/'))
            parent = parent.Cast<Transform>().First(child => child.name == name);
        return parent;
    }

    private static List<DungeonBranchEntity> Caves(WallEntity wall) =>
        wall.CurrentTier.Branches.Where(b => b is not StoryDungeonBranchEntity).ToList();

    /// <summary>
    /// The cells of a cave branch with the layout codes it was built from.
    /// </summary>
    private static IEnumerable<(Vector3Int Cell, byte Code)> Layout(DungeonBranchEntity cave)
    {
        var start = cave.GetCellPosition(cave.StartPosition);
        var codes = cave.BiomeMetadata.Blocks;
        for (var x = 0; x < codes.GetLength(0); x++)
            for (var y = 0; y < codes.GetLength(1); y++)
                yield return (start + new Vector3Int(x, y), codes[x, y]);
    }

    private static List<(Vector3Int Cell, BlockEntity Block)> Blocks(DungeonBranchEntity cave) =>
        Layout(cave).Select(x => (x.Cell, Block: cave.TryGetBlock(x.Cell, out var b) ? b : null)).Where(x => x.Block != null).ToList();
}
