/*
 * Spawns bombs at the spider's spawn point on a cooldown, tracks them until they explode or are
 * destroyed, and sets their radius and damage from talent parameters. Injection sets the
 * description and subscribes to its unlock event. Unlock then builds the spawner view, and from
 * then on Tick creates a bomb whenever fewer than MaxCount exist and the cooldown has passed.
 * Bombs and CarriedItems hold every live bomb, while BombsInSpawner holds the ones not yet picked.
 * The spawner's Open animator flag is raised when a bomb enters an empty spawner and lowered when
 * the spawner empties. When the spider finishes undocking, bombs still inside it are replaced with
 * new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class BombAbility : TalentContainer, IPlayerAbility, ITickable, IDependenceOnWorld, IDependenceOnSpider, IDisposable, ICarriedItemsContainer
{
    /// <summary>
    /// The animator parameter hash is computed once, so the spawner can be opened and closed
    /// without string lookups.
    /// </summary>
    private readonly int Open = Animator.StringToHash("Open");
    
    [Inject] private InjectedCreatingPrefabsFactory Factory;
    [Inject] private TalentInjector Injector;
    
    private WorldEntity WorldEntity;
    private Animator View;
    private BombDescription Description;
    private SpiderEntity Spider;
    private float LastGenerateBombTime;
    private float Cooldown;
    private float ExplosionRadius;
    private int ExplosionDamage;

    private IList<BombEntity> Bombs;
    
    public List<ICarriedItem> CarriedItems { get; private set; }
    
    private IList<BombEntity> BombsInSpawner;

    public bool IsLocked { get; set; }

    public BombAbility()
    {
        Bombs = new List<BombEntity>();
        CarriedItems = new List<ICarriedItem>();
        BombsInSpawner = new List<BombEntity>();
    }
    
    ~BombAbility()
    {
        // The finalizer path only destroys the view and the bombs; it leaves the description and
        // spider events alone.
        Dispose(false);
    }
    
    [Inject]
    void SetDescription(BombDescription description)
    {
        AbilityDescription = description;
        Description = description;

        Description.OnUnlock += Unlock;

        OnParametersChanged();
    }

    public void Unlock()
    { 
        Description.OnUnlock -= Unlock;

        Injector.ImplementContainers(this);

        // Back-dates the timer by the base cooldown, while Tick compares against the
        // talent-adjusted Cooldown. With a base of 10 and an adjusted Cooldown of 12, the first
        // bomb appears 2 s after unlock; with 8 or less, it appears on the next Tick.
        LastGenerateBombTime = Time.time - Description.Cooldown;
        
        // Without a spider or a spawn point the ability disposes itself, which also clears
        // Description.IsUnlocked, so no view exists and CreateBomb never spawns.
        if(Spider == null || !Spider.BombSpawnPoint)
        {
            Dispose();
            return;
        }

        View = UnityEngine.Object.Instantiate(Description.BombSpawnView, Spider.BombSpawnPoint.position, Quaternion.identity,
                                              Spider.BombSpawnPoint);
    }

    private void RespawnBomb()
    {
        var respawnCounter = 0;

        for (var i = 0; i < Bombs.Count; i++)
        {
            if(Bombs[i].IntoTheSpider)
            {
                Bombs[i].OnBombExplosion -= OnBombExplosion;
                Bombs[i].DestroyBomb();
                RemoveBomb(Bombs[i]);
                // RemoveBomb shrinks Bombs, so stepping the index back keeps the element that slid
                // into this slot from being skipped.
                i--;
                respawnCounter++;
            }
        }

        // Creates as many bombs as were removed, so the total stays the same.
        for (int i = 0; i < respawnCounter; i++)
        {
            CreateBomb();
        }
    }
    
    public void Tick()
    { 
        // Spawns only while unlocked, below the MaxCount cap, and after Cooldown seconds have
        // passed since the last creation or explosion.
        if(!Description.IsUnlocked || Bombs.Count >= Description.MaxCount || Time.time < LastGenerateBombTime + Cooldown)
            return;

        CreateBomb();
    }

    private void CreateBomb()
    {
        // View exists only if Unlock succeeded, so nothing spawns before that or after a failed
        // unlock.
        if (!View) return;
     
        if (BombsInSpawner.Count == 0) View.SetBool(Open, true);

        var bombView = Factory.Instantiate<BombView>(Description.Bomb, Spider.BombSpawnPoint.position, Quaternion.identity);
        bombView.Init(Spider.BombSpawnPoint, Description);
        
        // The bomb gets a copy of the current radius and damage; later talent changes reach it
        // through OnParametersChanged.
        var bomb = new BombEntity(Description, bombView, WorldEntity, Spider)
        { 
            Radius = ExplosionRadius,
            Damage = ExplosionDamage
        };
        
        bomb.OnBombExplosion += OnBombExplosion;
        bomb.OnBombPicked += OnBombRopping;
        AddBomb(bomb);
        
        BombsInSpawner.Add(bomb);
        
        
        LastGenerateBombTime = Time.time;
    }

    /// <summary>
    /// Called when a bomb is first picked. It unsubscribes so that later picks of the same bomb
    /// don't touch the spawner again, and it closes the spawner once the last waiting bomb has
    /// left.
    /// </summary>
    private void OnBombRopping(BombEntity bomb)
    {
        bomb.OnBombPicked -= OnBombRopping;
        BombsInSpawner.Remove(bomb);

        if (BombsInSpawner.Count <= 0) View.SetBool(Open, false);
    }
    
    private void RemoveBomb(BombEntity bomb)
    {
        Bombs.Remove(bomb);
        CarriedItems.Remove(bomb);
        bomb.OnBombPicked -= OnBombRopping;
        // Remove returns true only if the bomb was still waiting in the spawner, so the flag is
        // lowered only when this removal empties the spawner.
        if (BombsInSpawner.Remove(bomb) && BombsInSpawner.Count <= 0) View.SetBool(Open, false);
    }

    private void AddBomb(BombEntity bomb)
    {
        Bombs.Add(bomb);
        CarriedItems.Add(bomb);
    }

    private void OnBombExplosion(BombEntity bomb)
    {
        bomb.OnBombExplosion -= OnBombExplosion;
        // Restarts the cooldown, so the next bomb appears Cooldown seconds after the explosion
        // rather than after the previous creation.
        LastGenerateBombTime = Time.time;
        RemoveBomb(bomb);
    }
    
    protected override void OnParametersChanged()
    {
        // Cooldown and radius scale multiplicatively: a base Cooldown of 10 with one CooldownParam
        // entry of -0.2 gives 10 + 10 × -0.2 = 8. Damage adds the summed entries and truncates, so
        // Damage 5 plus entries totalling 2.7 gives 7.
        Cooldown = ApplyParameter(Description.CooldownParam, Description.Cooldown);
        ExplosionRadius = ApplyParameter(Description.RangeParam, Description.Radius);
        ExplosionDamage = Description.Damage + (int)AccumulateParameter(Description.DamageParam);

        // Pushes the new values into bombs that already exist.
        for (var i = 0; i < Bombs.Count; i++)
        {
            Bombs[i].Radius = ExplosionRadius;
            Bombs[i].Damage = ExplosionDamage;
        }
    }

    public void SetWorld(WorldEntity world) =>
        WorldEntity = world;

    void IDependenceOnSpider.SetSpider(SpiderEntity spider)
    {
        Spider = spider;
        // Undocking triggers RespawnBomb, which replaces any bombs still flagged as inside the
        // spider.
        Spider.OnUndockingCompleted += RespawnBomb;
    }

    private void ReleaseUnmanagedResources()
    {
        if (View)
        {
            UnityEngine.Object.Destroy(View.gameObject);
        }
        
        foreach (var bomb in Bombs)
        {
            bomb.OnBombExplosion -= OnBombExplosion;
            bomb.OnBombPicked -= OnBombRopping;
            bomb.DestroyBomb();
        }
        
        Bombs.Clear();
        CarriedItems.Clear();
        BombsInSpawner.Clear();
    }

    private void Dispose(bool disposing)
    {
        ReleaseUnmanagedResources();

        if (disposing)
        {
            // Setting false does not raise OnUnlock; it only clears the flag, so Tick stops
            // spawning.
            Description.IsUnlocked = false;
            if (Spider != null) Spider.OnUndockingCompleted -= RespawnBomb;
            Description.OnUnlock -= Unlock;
        } 
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
