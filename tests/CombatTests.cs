/*
 * Combat tests run against the repository's data and, apart from the first, inside the Game scene.
 * StartGame (or PlayerTests.StartGame) boots the project, gives it a profile that has done the
 * tutorials, and loads the scene. It then returns the scene container, from which each test
 * resolves the entities it drives. Enemies come from data assets through Spawn, input goes through
 * InputSystem.Press, Release and SetValue, and time passes by Frames or GameStart.RunUntil.
 * ClearWave, Hold and Switch wrap the input sequences the tests share. Most tests end by asserting
 * that Engine.Exceptions is empty, and StartGame rewrites the static cheat settings on every call.
 */
using System;
using System.Linq;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// Combat: health and damage, turrets and shots, waves and enemy AI, minefield and salute, the boss and the
/// end game; in the Game scene, through the repository's data.
/// </summary>
public class CombatTests
{
    /// <summary>
    /// Names are paths under the data, such as "Combat/Enemies/Crawler" or "Combat/Turrets/Bomber".
    /// </summary>
    private static T Asset<T>(string name) where T : Object => DataAssets.Load<T>(name);

    /// <summary>
    /// The container returned is the Game scene's SceneContext container, a subcontainer of the
    /// project's, so project-wide entities such as TurretSettings resolve from it as well.
    /// </summary>
    private static DiContainer StartGame(bool unlockAllTurrets = false)
    {
        var project = GameStart.Boot();
        // The cheat setting, as the editor's toggle sets it.
        ShortAccess.Build.CheatsEnable = unlockAllTurrets;
        // The non-public UnlockAllTurrets field is written by reflection. Both cheat flags are set
        // on every call, so a test that starts without the cheat also clears what an earlier test
        // left on.
        typeof(CheatsSettings).GetField("UnlockAllTurrets", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(ShortAccess.Cheats, unlockAllTurrets);
        var profiles = project.Resolve<ProfileEntityContainer>();
        profiles.CreateProfile("Tester");
        // A fresh profile named Tester is made and chosen, so progress does not depend on earlier
        // runs.
        profiles.ChooseEntity = profiles.GetFirstProfile();
        // A player who has done the tutorials (the first one waits for the player's key and its wave).
        project.Resolve<TutorialSettings>().Tutorials.ForEach(profiles.ChooseEntity.SaveTutorial);
        project.Resolve<LoadSceneEntity>().LoadSceneAsync("Game", true);
        // Frames at the real rate while loading, as the loading's waits use real time (the day must not pass meanwhile).
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // The loop gives up after 30 s of real time; the turret assertion below then fails rather
        // than the loop hanging.
        while (!project.Resolve<SessionEntitiesInitable>().IsInited && clock.Elapsed.TotalSeconds < 30)
        {
            Program.Step();
            System.Threading.Thread.Sleep(15);
        }
        // Only one SceneContext is expected to be alive: the Game scene's.
        var game = Object.FindObjectOfType<SceneContext>().Container;
        // The tests start once the spider has come and the turret is mounted on it.
        Assert.True(GameStart.RunUntil(() => game.Resolve<TurretEntity>().Turret != null));
        return game;
    }

    // An enemy of the data, kept still (speed modifier -100 %) where a test wants to hit it.
    private static UnitEntity Spawn(DiContainer game, string enemy, Vector2 at, bool still = true, params Vector3[] path)
    {
        // Any path points go to CreateEnemy as its waypoints; the result is cast to UnitEntity for
        // the health and movement calls.
        var unit = (UnitEntity)game.Resolve<FoeEntity>().CreateEnemy(Asset<EnemyDescription>("Combat/Enemies/" + enemy), at, path);
        if (still)
        {
            // -1 is the -100 % of the comment above, which leaves the unit with no speed.
            unit.SetMovingSpeedModifier(-1);
            unit.Stop();
        }
        return unit;
    }

    // Frames with the animators played, as the host runs them.
    private static void Frames(int count)
    {
        // Each Program.Step is one frame.
        for (var i = 0; i < count; i++)
            Program.Step();
    }

    /// <summary>
    /// Counts the live objects of a type, as FindObjectsOfType finds them.
    /// </summary>
    private static int Count<T>() where T : Object => Object.FindObjectsOfType<T>().Length;

    [Fact]
    public void HealthTakesArmourOffHitsHealsWithinMaxDiesOnceAndRevives()
    {
        // The test's name and numbers show armour 3 here.
        var health = new HealthEntity(100, 100, 3, true);
        int changes = 0, deaths = 0, revivals = 0;
        health.OnChanged += _ => changes++;
        health.OnDeath += _ => deaths++;
        health.OnResurrection += _ => revivals++;

        health.Change(new HealthChangeContext(null, null, -10, default));
        health.Change(new HealthChangeContext(null, null, -2, default));
        // Armour 3 takes the 10-point hit down to 7 and the 2-point hit to nothing: 100 − 7 = 93.
        Assert.Equal(93, health.Current);
        health.Change(new HealthChangeContext(null, null, 50, default));
        // The heal of 50 stops at the maximum of 100.
        Assert.Equal(100, health.Current);
        health.IsImmortal = true;
        // While immortal, even Kill leaves the health alive.
        health.Kill(new HealthChangeContext(null, null, 100, default));
        Assert.True(health.IsAlive);
        health.IsImmortal = false;
        // Kill deals all of Current, which armour does not lessen.
        HealthActions.Kill(null, new BlockHubEntity(health, null), default);
        Assert.False(health.IsAlive);
        health.Change(new HealthChangeContext(null, null, -10, default));
        // A hit on the dead changes nothing, and OnDeath has fired only once.
        Assert.Equal((0, 1), (health.Current, deaths));
        health.Revive(null, 0.5f);
        // Revive with 0.5 brings back half of the maximum: 50 of 100.
        Assert.Equal((50, 1), (health.Current, revivals));
        Assert.Equal(4, changes);
    }

    [Fact]
    public void AnEnemyTakesDamageAndHealingThenDiesOnceAndRunsItsDeathList()
    {
        var game = StartGame();
        var foe = game.Resolve<FoeEntity>();
        var crawler = Spawn(game, "Crawler", new Vector2(-30, 20));
        var deaths = 0;
        crawler.Health.OnDeath += _ => deaths++;

        HealthActions.Damage((TeamTag)null, crawler, 12, crawler.Position);
        HealthActions.Heal(null, crawler, 50, crawler.Position);
        // The heal is capped at the crawler's maximum, which this shows to be 30.
        Assert.Equal(30, crawler.Health.Current);
        HealthActions.Damage((TeamTag)null, crawler, 40, crawler.Position);
        // The second 40 lands on a dead crawler and must not raise OnDeath again.
        HealthActions.Damage((TeamTag)null, crawler, 40, crawler.Position);

        Assert.Equal(1, deaths);
        // The dead enemy leaves FoeEntity's list at once, before its death list has run.
        Assert.DoesNotContain(crawler, foe.EnemyEntities);
        // Frames run until the crawler's Name reads empty, the state the test expects once its
        // death list is done.
        Assert.True(GameStart.RunUntil(() => crawler.Name == ""));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheMountedTurretAimsWithinItsAngleFiresWhileHeldAndSwitches()
    {
        var game = StartGame();
        var turrets = game.Resolve<TurretEntity>();
        var gun = turrets.Turret;
        Assert.True(turrets.State);

        var point = Object.FindObjectOfType<TurretPoint>().transform.position;
        // The mouse is set, in screen coordinates of the main camera, to 5 units straight above
        // the mount.
        InputSystem.SetValue("<Mouse>/position", (Vector2)Camera.main.WorldToScreenPoint(point + Vector3.up * 5));
        Frames(120);
        // The mouse is almost straight up, yet after 120 frames the aim rests 60° (±1) from left,
        // so the gun turns only within its angle.
        Assert.Equal(60, Vector2.Angle(gun.AttackDirection, Vector2.left), 1);

        // Sixty frames of holding give 3 or 4 shots; a range, since the first and last frames of
        // the hold can add or drop one.
        Assert.InRange(Hold(60), 3, 4);

        var bomber = Asset<TurretDescription>("Combat/Turrets/Bomber");
        turrets.AddTurret(bomber);
        // x switches to the next turret, here the bomber just added; the old gun's GameObject is
        // then inactive.
        Switch(turrets, "x");
        Assert.Same(bomber, turrets.Turret.Description);
        Assert.False(gun.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WithTheCheatEachTurretKindIsThereAndFiresItsAttackActionOnHoldOrReleaseIntoAnEnemy()
    {
        var game = StartGame(unlockAllTurrets: true);
        var turrets = game.Resolve<TurretEntity>();
        // With the cheat, all five turret kinds are present from the start.
        Assert.Equal(5, turrets.TurretsQuantity);
        var point = Object.FindObjectOfType<TurretPoint>().transform.position;
        InputSystem.SetValue("<Mouse>/position", (Vector2)Camera.main.WorldToScreenPoint(point + Vector3.left * 20));
        Frames(60);
        var fired = new System.Collections.Generic.Dictionary<string, (bool Held, int All, bool Falls, bool Laser, bool Hurt)>();
        // Each pass tests the mounted turret on a fresh still crawler, 4 units left and 0.25 below
        // its attack point, then kills it and switches with x. After five passes the mounted
        // turret is back at the one it started from.
        for (var i = 0; i < 5; i++)
        {
            var crawler = Spawn(game, "Crawler", turrets.Turret.AttackPoint + new Vector2(-4, -0.25f));
            // Shots already in the scene are set aside, so only this turret's new ones are
            // watched.
            var before = Object.FindObjectsOfType<Projectile>();
            var lasers = Count<Laser>();
            var shots = new System.Collections.Generic.Dictionary<Projectile, float>();
            var falls = false;
            // Notes each new shot and whether its fall speed grows, frame by frame.
            bool Watch()
            {
                foreach (var shot in Object.FindObjectsOfType<Projectile>().Except(before))
                {
                    var speed = shot.GetComponent<Rigidbody2D>().velocity.y;
                    // A shot counts as falling once a later frame shows a lower y-velocity than
                    // the first one seen for it.
                    falls |= shots.TryGetValue(shot, out var first) && speed < first;
                    // TryAdd keeps the first speed of each shot as the one to compare against.
                    shots.TryAdd(shot, speed);
                }
                Program.Step();
                // Watch always returns false, so RunUntil(Watch, 0.5) below watches for the whole
                // half-second instead of stopping early.
                return false;
            }
            InputSystem.Press("<Mouse>/leftButton");
            for (var frame = 0; frame < 15; frame++)
                Watch();
            // Held means that a shot appeared during the 15 held frames.
            var held = shots.Count > 0;
            InputSystem.Release("<Mouse>/leftButton");
            Frames(1);
            // A new Laser one frame after release marks a turret that fires on release.
            var laser = Count<Laser>() > lasers;
            GameStart.RunUntil(Watch, 0.5);
            // Up to 5 s are allowed for the shot or laser to hurt the crawler.
            var hurt = GameStart.RunUntil(() => crawler.Health.Current < crawler.Health.Max, 5);
            // Results are keyed by the description's type name, one per turret kind.
            fired[turrets.Turret.Description.GetType().Name] = (held, shots.Count, falls, laser, hurt);
            HealthActions.Kill(null, crawler, crawler.Position);
            Switch(turrets, "x");
        }

        // The tuples read: a shot while held, shots seen in all, a falling shot, a laser on
        // release, and the crawler hurt. The railgun fires only on release, as a laser; the stakes
        // thrower fires on release with one falling shot; the cluster launcher fires three falling
        // shots.
        Assert.Equal((true, 1, false, false, true), fired["TurretDescription"]);
        Assert.Equal((true, 1, true, false, true), fired["BomberDescription"]);
        Assert.Equal((false, 0, false, true, true), fired["RailgunDescription"]);
        Assert.Equal((false, 1, true, false, true), fired["StakesThrowerDescription"]);
        Assert.Equal((true, 3, true, false, true), fired["ClusterGrenadeLauncherDescription"]);
        // z steps back from the first turret past the start of the list, to the last of the five
        // settings, Turrets[4].
        Switch(turrets, "z");
        Assert.Same(game.Resolve<TurretSettings>().Turrets[4], turrets.Turret.Description);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTurretBranchTalentsAreBoughtInTheTalentsWindowForTheirCostAndTheGunFiresFasterAndTheRailgunKillsOutright()
    {
        var game = StartGame(unlockAllTurrets: true);
        var turrets = game.Resolve<TurretEntity>();
        var injector = game.Resolve<TalentInjector>();
        var wallet = game.Resolve<PlayerWalletEntity>();
        var (ore, crystal) = (Asset<DraggingResourceDescription>("Level/Resources/Ore").ResourceTag, Asset<DraggingResourceDescription>("Level/Resources/Crystal").ResourceTag);
        var (rapid, instant) = (Asset<TalentDescription>("Combat/Talents/GunRapidFire"), Asset<TalentDescription>("Combat/Talents/RailgunInstantKill"));
        // PlayerTests.Dock(game) runs first, then c opens the TalentWindow; the same key closes it
        // further down.
        PlayerTests.Dock(game);
        InputSystem.Press("<Keyboard>/c");
        Assert.True(GameStart.RunUntil(() => Object.FindObjectOfType<TalentWindow>() != null, 5));
        InputSystem.Release("<Keyboard>/c");
        // The turret branch is the fourth: tab scrolls to it once the window lets it (300 ms).
        var opened = System.Diagnostics.Stopwatch.StartNew();
        GameStart.RunUntil(() => opened.ElapsedMilliseconds > 400);
        InputSystem.Press("<Keyboard>/tab");
        Frames(60);
        InputSystem.Release("<Keyboard>/tab");

        PlayerTests.Buy("Combat/Talents/GunRapidFire");
        // With an empty wallet, the purchase does not go through.
        Assert.False(injector.IsTalentBought(rapid));
        (wallet[ore], wallet[crystal]) = (6, 2);
        PlayerTests.Buy("Combat/Talents/GunRapidFire");
        PlayerTests.Buy("Combat/Talents/RailgunInstantKill");
        Assert.Equal((true, true, 0, 0), (injector.IsTalentBought(rapid), injector.IsTalentBought(instant), wallet[ore], wallet[crystal]));
        InputSystem.Press("<Keyboard>/c");
        Frames(1);
        InputSystem.Release("<Keyboard>/c");

        var point = Object.FindObjectOfType<TurretPoint>().transform.position;
        InputSystem.SetValue("<Mouse>/position", (Vector2)Camera.main.WorldToScreenPoint(point + Vector3.left * 20));
        Frames(60);
        // With rapid fire, 60 held frames give 6 or 7 shots, where the plain gun gave 3 or 4.
        Assert.InRange(Hold(60), 6, 7);
        // The railgun's full charge (60 damage) kills the crawler outright: the hit takes its 30, as a kill does.
        Switch(turrets, "x");
        // Two x switches bring the railgun, which the assertion below confirms.
        Switch(turrets, "x");
        // Waiting until no projectile is left keeps a shot still in flight from reaching the new
        // crawler and changing hit.
        Assert.True(GameStart.RunUntil(() => Count<Projectile>() == 0, 5));
        var crawler = Spawn(game, "Crawler", turrets.Turret.AttackPoint + turrets.Turret.AttackDirection * 4);
        var hit = 0f;
        // hit keeps the Delta of the last health change only.
        crawler.Health.OnChanged += change => hit = change.Delta;
        Assert.IsType<RailgunDescription>(turrets.Turret.Description);
        // The railgun charges while held and fires on release, as the previous test shows.
        Hold(70);
        Assert.True(GameStart.RunUntil(() => !crawler.Health.IsAlive, 2));
        Assert.Equal(-30f, hit);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ShotsDamageWhatTheyHitUpToTheirPenetrationAndTheOrbZapsWhatIsNear()
    {
        var game = StartGame();
        var turret = game.Resolve<TurretEntity>().Turret;
        var at = new Vector2(-30, 20);
        // Three still crawlers of 30 health stand 2, 4 and 6 units left of the launch point.
        var row = new[] { 2, 4, 6 }.Select(x => Spawn(game, "Crawler", at + Vector2.left * x)).ToArray();
        float[] Health() => row.Select(u => u.Health.Current).ToArray();

        Asset<ProjectileDescription>("Combat/Shots/Bullet").Launch(at, Vector2.left, turret);
        Assert.True(GameStart.RunUntil(() => row[0].Health.Current < 30, 5));
        Frames(30);
        // The bullet takes 10 from the first crawler only; the two behind keep 30.
        Assert.Equal(new float[] { 20, 30, 30 }, Health());

        Asset<LaserDescription>("Combat/Shots/RailLaser").Show(at, Vector2.left, 5, 0.6f, 2, false);
        // The laser takes 5 off each of the first two crawlers and leaves the third, 6 units away,
        // at 30.
        Assert.Equal(new float[] { 15, 25, 30 }, Health());
        var crawler = Spawn(game, "Crawler", at + new Vector2(-2, -4));
        var hive = Spawn(game, "Hive", at + new Vector2(-4, -4));
        Asset<LaserDescription>("Combat/Shots/RailLaser").Show(at + Vector2.down * 4, Vector2.left, 5, 0.6f, 100, true);
        // The second laser kills the crawler and leaves the hive behind it at 75.
        Assert.Equal((0f, 75f), (crawler.Health.Current, hive.Health.Current));

        Asset<ExplosionDescription>("Combat/Shots/BombExplosion").Show(row[2].Position, 25, 1);
        Assert.True(GameStart.RunUntil(() => row[2].Health.Current == 5, 5));
        // The explosion at the third crawler takes 30 − 25 = 5 from it; the other two, 2 and 4
        // units away, keep 15 and 25.
        Assert.Equal(new float[] { 15, 25, 5 }, Health());

        // The orb is launched just above and left of the third crawler, dealing 2 damage every
        // 0.25 s.
        var orb = (BFGProjectile)Asset<ProjectileDescription>("Combat/Shots/BfgOrb").Launch(row[2].Position + new Vector2(-1, 2.5f), Vector2.left, turret);
        orb.SetDamage(2);
        orb.AttackDelay = 0.25f;
        Assert.True(GameStart.RunUntil(() => row[2].Health.Current <= 1, 5));
        Assert.True(Count<LinkView>() > 0);
        // While zapping, the orb shows links (LinkView) and hurts only the third crawler, which is
        // near it.
        Assert.Equal(new float[] { 15, 25 }, Health().Take(2));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EachOfThreeNightsBringsItsWaveWhichEndsOnceWithItsLastEnemyAndOneDayPassesAHiveDyingBeforeItsMitesToo()
    {
        var game = StartGame();
        var foe = game.Resolve<FoeEntity>();
        var time = game.Resolve<TimeEntity>();
        var waves = new System.Collections.Generic.List<bool>();
        foe.OnWaveSpawned += waves.Add;
        var hull = game.Resolve<SpiderEntity>().HealthInternal;
        var miteOutlivedHive = false;

        // Later nights bring the last wave again; they go on until a hive has died before one of its mites
        // (the mites fly in front of it and often take the gun's last shots).
        var day = 0;
        // At least three days run, and up to six, until a hive has died while one of its mites was
        // alive.
        for (; day < 3 || !miteOutlivedHive && day < 6; day++)
        {
            // Math.Min keeps later nights on the third wave.
            var wave = (Actions.Waves.SpawnEnemies)game.Resolve<EnemyWaveSettings>().Waves[Math.Min(day, 2)].Wave;
            time.NextNight();
            // Waits until the wave's enemies, taken in spawn order, match the wave's list of
            // descriptions one for one.
            Assert.True(GameStart.RunUntil(() => foe.EnemyEntities.Select(enemy => enemy.Description).Where(wave.Enemies.Contains).SequenceEqual(wave.Enemies), 5));
            var hive = foe.EnemyEntities.FirstOrDefault(enemy => enemy.Description.name == "Hive");
            if (hive != null)
                hive.Health.OnDeath += _ => miteOutlivedHive = foe.GetChilds(hive).Any(mite => mite.Health.IsAlive);
            // The crawlers reach the hull and bite it; the gun clears the wave, the hive after the others and before its mites.
            var before = hull.Current;
            Assert.True(GameStart.RunUntil(() => hull.Current < before, 15));
            // Targets are ranked by their order: other enemies first (0), then the hive (1), then
            // the mites (2).
            ClearWave(game, enemy => enemy.Description.name == "Mite" ? 2 : enemy == hive ? 1 : 0);
            Frames(60);
            // Once the wave is cleared, the day has moved on and it is no longer night.
            Assert.Equal((day + 1, false), (time.Day, time.IsNight));
        }
        // OnWaveSpawned fires with true as each wave comes and with false as it ends, so the list
        // holds one (true, false) pair per day.
        Assert.Equal(Enumerable.Repeat(new[] { true, false }, day).SelectMany(pair => pair), waves);
        Assert.True(miteOutlivedHive);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AWaveWithNoEnemyNearTheHeroIsOver()
    {
        var game = StartGame();
        var foe = game.Resolve<FoeEntity>();
        // Placed 60 units left of the spider, the crawler counts as far from the hero.
        var far = Spawn(game, "Crawler", game.Resolve<SpiderEntity>().Position + Vector2.left * 60);

        Assert.True(foe.WaveSpawned);
        // With no enemy near, the wave is declared over within 5 s, and the far crawler is taken
        // off the enemy list.
        Assert.True(GameStart.RunUntil(() => !foe.WaveSpawned, 5));
        Assert.DoesNotContain(far, foe.EnemyEntities);
    }

    [Fact]
    public void AnEnemyWalksItsPathThenItsAbilitiesAndItsChildrenDieWithIt()
    {
        var game = StartGame();
        var foe = game.Resolve<FoeEntity>();
        var spider = game.Resolve<SpiderEntity>();
        var bend = spider.Position + new Vector2(-14, 6);
        // This spitter is not kept still and walks to the bend first.
        var spitter = Spawn(game, "Spitter", spider.Position + new Vector2(-20, 10), false, bend);

        Assert.True(GameStart.RunUntil(() => Vector2.Distance(spitter.Position, bend) < 0.5f, 5));
        // Then its ability list: to its waypoint 8 units left of the spider, where it spits at the spider.
        Assert.True(GameStart.RunUntil(() => Count<Projectile>() > 0, 10));
        Assert.InRange(Vector2.Distance(spitter.Position, spider.Position + Vector2.left * 8), 0, 0.6f);

        var hive = Spawn(game, "Hive", spider.Position + new Vector2(-16, -8));
        // The hive makes one mite, so three enemies are counted.
        Assert.True(GameStart.RunUntil(() => foe.EnemyEntities.Count == 3, 5));
        var mite = foe.EnemyEntities.Except(new[] { spitter, hive }).Single();
        Assert.Same(hive, foe.GetParent(mite));
        // The mite goes to one of its parent hive's waypoints.
        Assert.True(GameStart.RunUntil(() => hive.UnitWaypoints.Any(w => Vector2.Distance(mite.Position, w.Position) < 0.6f), 5));
        HealthActions.Kill(null, hive, hive.Position);
        // Killing the hive removes the hive and its mite at once; only the spitter stays on the
        // list.
        Assert.Equal(new IUnitEntity[] { spitter }, foe.EnemyEntities);
        Assert.True(GameStart.RunUntil(() => hive.Name == "" && mite.Name == "", 5));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BoughtMinesAreThrownAtAWaveAndBlowUpUnderAnEnemyAndTheBoughtSalvoFiresOncePerCooldown()
    {
        var game = StartGame();
        var spider = game.Resolve<SpiderEntity>();
        var wallet = game.Resolve<PlayerWalletEntity>();
        // 12 ore and 4 crystal pay for the three talents bought below.
        wallet[Asset<DraggingResourceDescription>("Level/Resources/Ore").ResourceTag] = 12;
        wallet[Asset<DraggingResourceDescription>("Level/Resources/Crystal").ResourceTag] = 4;
        PlayerTests.Dock(game);
        InputSystem.Press("<Keyboard>/c");
        Assert.True(GameStart.RunUntil(() => Object.FindObjectOfType<TalentWindow>() != null, 5));
        InputSystem.Release("<Keyboard>/c");
        foreach (var talent in new[] { "SpiderPlating", "Minefield", "CascadingSalute" })
            PlayerTests.Buy("Player/Talents/" + talent);
        InputSystem.Press("<Keyboard>/c");
        Frames(1);
        InputSystem.Release("<Keyboard>/c");

        // Each night's wave brings three mines; its crawlers come along the spider's column, above or below, as the mines
        // fall, and the first to meet one sets it off and takes its blast. The turret clears the rest.
        var foe = game.Resolve<FoeEntity>();
        var hurt = new System.Collections.Generic.HashSet<UnitEntity>();
        // At most three nights are used, stopping after the first night on which a mine has hurt
        // an enemy.
        for (var night = 0; night < 3 && hurt.Count == 0; night++)
        {
            var wave = (Actions.Waves.SpawnEnemies)game.Resolve<EnemyWaveSettings>().Waves[night].Wave;
            game.Resolve<TimeEntity>().NextNight();
            Assert.True(GameStart.RunUntil(() => Count<Mine>() == 3 && foe.EnemyEntities.Count >= wave.Enemies.Count, 5));
            // Every mine is deployed at x -0.45, to three decimal places.
            Assert.All(Object.FindObjectsOfType<Mine>(), mine => Assert.Equal(-0.45f, mine.DeployPosition.x, 3));
            foreach (var enemy in foe.EnemyEntities)
                enemy.Health.OnChanged += change => _ = change.Changer is MinefieldEntity && hurt.Add(enemy);
            // Runs until a mine hits or the hull is hurt, for up to 10 s; the outcome is checked
            // only by the NotEmpty assertion after the loop.
            GameStart.RunUntil(() => hurt.Count > 0 || spider.HealthInternal.Current < spider.HealthInternal.Max, 10);
            ClearWave(game, _ => 0);
        }
        Assert.NotEmpty(hurt);

        // The hull has 125 with the plating; the salvo fires as a hit takes it below half.
        var shots = Count<Projectile>();
        // A 70-point hit brings six new projectiles, the salvo.
        HealthActions.Damage((TeamTag)null, spider, 70, spider.Position);
        Assert.Equal(shots + 6, Count<Projectile>());
        HealthActions.Heal(null, spider, 70, spider.Position);
        HealthActions.Damage((TeamTag)null, spider, 70, spider.Position);
        // Healed and hit again at once, the hull gets no new salvo: the cooldown holds the count
        // where it was.
        Assert.Equal(shots + 6, Count<Projectile>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WithTheStompRelicBoughtTheSpiderWalkingIntoAWaveCrawlerInItsPathCrushesItAndTheTurretKillsTheRest()
    {
        // The game starts with the named relic, SpiderStomp, already bought.
        var game = PlayerTests.StartGame("SpiderStomp");
        var foe = game.Resolve<FoeEntity>();
        var spider = game.Resolve<SpiderEntity>();
        Assert.True(GameStart.RunUntil(() => game.Resolve<TurretEntity>().Turret != null));

        game.Resolve<TimeEntity>().NextNight();
        // The wave's first crawler comes along the spider's column, above or below it; the spider walks to meet it.
        var crawler = foe.EnemyEntities.Single();
        var crushed = false;
        // crushed is true only if the change that killed the crawler came from the spider.
        crawler.Health.OnChanged += change => crushed = change.Changer == spider && !crawler.Health.IsAlive;
        // w walks up and s walks down, towards the crawler's side of the spider.
        var key = "<Keyboard>/" + (crawler.Position.y > spider.Position.y ? "w" : "s");
        InputSystem.Press(key);
        Assert.True(GameStart.RunUntil(() => !crawler.Health.IsAlive, 10));
        InputSystem.Release(key);
        Assert.True(crushed);
        ClearWave(game, _ => 0);
        Assert.Empty(Engine.Exceptions);
    }

    // The rocket bought in the Room drops, its drag brings the drop to rest, and it homes on the wave's crawler
    // coming along the spider's column and hits it; once the cooldown is over, key 1 sends a second one.
    [Fact]
    public void TheBoughtRocketDropsThenHomesOnAWaveCrawlerAndHitsItAndAfterItsCooldownASecondGoes()
    {
        var game = PlayerTests.StartGame("Rocket");
        var foe = game.Resolve<FoeEntity>();
        Assert.True(GameStart.RunUntil(() => game.Resolve<TurretEntity>().Turret != null));
        var ability = game.Resolve<PlayerEntity>().GetAbility<RocketAbility>();
        for (var rocket = 0; rocket < 2; rocket++)
        {
            // Each pass starts with the rocket off cooldown.
            Assert.False(ability.InCooldown);
            game.Resolve<TimeEntity>().NextNight();
            var crawler = foe.EnemyEntities.First();
            var hit = false;
            crawler.Health.OnChanged += change => hit |= change.Changer is Rocket;
            Frames(1);
            InputSystem.Press("<Keyboard>/1");
            Frames(1);
            InputSystem.Release("<Keyboard>/1");
            // The cooldown begins as soon as key 1 fires the rocket.
            Assert.True(ability.InCooldown);
            Assert.True(GameStart.RunUntil(() => hit, 10));
            Assert.NotNull(Object.FindObjectOfType<FxExplosion>());
            ClearWave(game, _ => 0);
            // Waits up to 20 s for the cooldown to end, without asserting; the check at the top of
            // the loop does that.
            GameStart.RunUntil(() => !ability.InCooldown, 20);
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EachBossCountdownSpawnsAPhaseWhosePainPointsShareItsHealthAndTheLastKillsTheSpider()
    {
        var game = StartGame();
        var boss = game.Resolve<BossEntity>();
        var spider = game.Resolve<SpiderEntity>();
        var timer = GameObject.Find("BossTimer").GetComponent<TMPro.TMP_Text>();
        ShortAccess.Build.CheatsEnable = true;

        foreach (var (part, next) in new[] { (50f, "05:00"), (80f, "05:00") })
        {
            // With cheats enabled, F4 brings on the next boss phase, which must be spawned within
            // 5 s.
            Engine.PressKey(KeyCode.F4);
            Assert.True(GameStart.RunUntil(() => boss.IsSpawned, 5));
            var points = boss.DamagablePoints.Cast<IHealthReceiver>().ToArray();
            // The phase has two pain points, each with maximum part: 50 in the first phase, 80 in
            // the second.
            Assert.Equal(new[] { part, part }, points.Select(p => p.Health.Max));
            HealthActions.Damage((TeamTag)null, boss, 500, default);
            HealthActions.Damage((TeamTag)null, points[0], part, default);
            // Damage to the boss itself changes nothing; its health is the sum of its points. In
            // the first phase, 2 × 50 = 100, and after the first point dies, 50 is left.
            Assert.Equal((part, true), (boss.Health.Current, boss.IsSpawned));
            HealthActions.Damage((TeamTag)null, points[1], part, default);
            Assert.False(boss.IsSpawned);
            Frames(1);
            // Once a phase dies, the timer shows 05:00 again.
            Assert.Equal(next, timer.text);
            Frames(120);
        }

        // The third phase is the last: left alone, it kills the spider within 10 s.
        Engine.PressKey(KeyCode.F4);
        Assert.True(GameStart.RunUntil(() => !spider.HealthInternal.IsAlive, 10));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABossPhaseBringsItsWaveBackUntilItEndsAndItsLastStrikeEndsWithIt()
    {
        var game = StartGame();
        var boss = game.Resolve<BossEntity>();
        var foe = game.Resolve<FoeEntity>();
        var hull = game.Resolve<SpiderEntity>().HealthInternal;
        bool struck = false, late = false;
        hull.OnChanged += change =>
        {
            // struck marks a hull hit from the boss; late marks one that came after the phase had
            // ended.
            struck |= change.Changer == boss;
            late |= change.Changer == boss && !boss.IsSpawned;
        };
        ShortAccess.Build.CheatsEnable = true;

        for (var phase = 0; phase < 2; phase++)
        {
            Engine.PressKey(KeyCode.F4);
            Assert.True(GameStart.RunUntil(() => boss.IsSpawned, 5));
            for (var wave = 0; wave < 3; wave++)
            {
                // Each phase brings its wave three times; each time, all of its enemies are
                // killed.
                Assert.True(GameStart.RunUntil(() => foe.HasEnemy, 5));
                foreach (var enemy in foe.EnemyEntities.ToList())
                    HealthActions.Kill(null, enemy, enemy.Position);
            }
            // The phase ends as a strike's tip reaches the hull, before the hit is counted.
            var tentacle = Object.FindObjectOfType<BossAttackTentacleView>();
            var tip = tentacle.GetComponentInChildren<Collider2D>();
            Assert.True(GameStart.RunUntil(() =>
            {
                // struck is cleared whenever the Attack flag is off, so each strike starts
                // uncounted.
                struck &= tentacle.GetComponent<Animator>().GetBool("Attack");
                // The condition holds once a strike is under way, has not yet hit, and its tip's
                // bounds overlap a collider on layer mask 512.
                return tentacle.GetComponent<Animator>().GetBool("Attack") && !struck
                    && Physics2D.OverlapBoxNonAlloc(tip.bounds.center, tip.bounds.size, 0, new Collider2D[1], 512) > 0;
            }, 20));
            // Killing the points at that moment ends the phase before the strike's hit lands.
            foreach (var point in boss.DamagablePoints.Cast<IHealthReceiver>().ToArray())
                HealthActions.Kill(null, point, default);
            Frames(120);
            // After the phase, no boss remains, no enemy is left, and no strike came late.
            Assert.Equal((false, false, false), (boss.IsSpawned, foe.HasEnemy, late));
        }
        Assert.Empty(Engine.Exceptions);
    }

    // Holds the fire button aimed at the enemy first in rank (then nearest the spider) until the wave is over.
    private static void ClearWave(DiContainer game, Func<UnitEntity, int> rank)
    {
        var foe = game.Resolve<FoeEntity>();
        var spider = game.Resolve<SpiderEntity>();
        InputSystem.Press("<Mouse>/leftButton");
        Assert.True(GameStart.RunUntil(() =>
        {
            // The target is chosen again each frame, since the enemies move and die.
            var target = foe.EnemyEntities.OrderBy(rank).ThenBy(enemy => Vector2.Distance(enemy.Position, spider.Position)).FirstOrDefault();
            if (target != null)
                InputSystem.SetValue("<Mouse>/position", (Vector2)Camera.main.WorldToScreenPoint(target.Position));
            // Stops once the wave is over; the wave must end within 30 s.
            return !foe.WaveSpawned;
        }, 30));
        InputSystem.Release("<Mouse>/leftButton");
    }

    // Holds the fire button for some frames and returns the shots fired.
    private static int Hold(int frames)
    {
        var before = Count<Projectile>();
        InputSystem.Press("<Mouse>/leftButton");
        Frames(frames);
        InputSystem.Release("<Mouse>/leftButton");
        // One frame after release lets shots fired on release be counted too.
        Frames(1);
        return Count<Projectile>() - before;
    }

    // Presses a switch key (x next, z previous) until the switch, with its hide and show animations, is over.
    private static void Switch(TurretEntity turrets, string key)
    {
        var current = turrets.Turret;
        InputSystem.Press("<Keyboard>/" + key);
        Frames(1);
        InputSystem.Release("<Keyboard>/" + key);
        // Waits until a different turret is mounted and SwitchingProcess is over.
        Assert.True(GameStart.RunUntil(() => turrets.Turret != current && !turrets.SwitchingProcess, 5));
    }
}
