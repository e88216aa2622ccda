/*
 * Implements a timed lightning ability. Activate starts a routine that, for the relic's working
 * time, launches a ricochet chain every shot interval. Each chain strikes the best-priority enemy
 * near the spider, then jumps from the last struck enemy to the next unstruck one, drawing a
 * short-lived link for every jump and dealing the same damage per hit. All launched coroutines
 * share one list so a new day can cancel them together, and Tick reports each frame whether
 * activation is allowed. Spider and foe must be set before activation.
 */
using Balance;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Zenject;

public class TeslaCoilAbility : IPlayerAbility, IShopAbility, IDependenceOnSpider, IDependenceOnFoe, IHealthTransmitter, IInitializable, IDisposable, ITickable
{
    [Inject]
    private TeslaCoilAbilityDescription Description;
    [Inject]
    private TimeEntity TimeEntity;
    
    private const float CooldownBetweenSeconds = .2f;
    private SpiderEntity Spider;
    private FoeEntity Foe;

    /// <summary>
    /// One sound token is shared by all chains, so each new chain stops the previous chain's sound,
    /// and each finished chain stops whichever sound is current.
    /// </summary>
    private CancellationTokenSource AudioToken;

    public string Id => Description.Relic.Id;
    public string Name => nameof(TeslaCoilAbility);
    public TeamTag Team { get; }

    /// <summary>
    /// Returns the cooldown value read from the relic; the routine's coroutine is stored so
    /// OnDayStarted can cancel it.
    /// </summary>
    public float Activate()
    {
        Coroutines.Add(CoroutineHelper.LaunchCoroutine(WorkingRoutine(Coroutines)));
        return Description.Relic.GetValue(Description.CooldownTag);
    }

    public void Initialize()
    {
        TimeEntity.OnDayStarted += OnDayStarted;

    }


    public void Dispose()
    {
        AudioToken?.Cancel();
        TimeEntity.OnDayStarted -= OnDayStarted;
    }

    private System.Collections.IEnumerator WorkingRoutine(List<UnityEngine.Coroutine> coroutines)
    {
        List<LinkView> createdLinks = new List<LinkView>();
        
        float ricochetQuantity = Description.Relic.GetValue(Description.RicochetQuantityTag);
        float damage = Description.Relic.GetValue(Description.DamageTag);
        var waitingPerShot = new WaitForSeconds(Description.Relic.GetValue(Description.CooldownBetweenShotTag));
        var waitingPerRicochet = new WaitForSeconds(Description.CooldownBetweenRicochet);
        
        float workingTime = Description.Relic.GetValue(Description.WorkingTimeTag);
        float startTime = Time.time;
        // Time.time is scaled time, so the working window counts only game time.
        while (Time.time < startTime + workingTime)
        {
            // While the frame delta is zero, such as when time scale is zero, the loop waits a
            // frame without shooting.
            if (Time.deltaTime != 0)
            {
                //Стрелять по готовности
                coroutines.Add(CoroutineHelper.LaunchCoroutine(RicochetsRoutine(createdLinks, waitingPerRicochet, damage, (int)ricochetQuantity)));
                yield return waitingPerShot;
            }
            else
            {
                yield return null;
            }
            
        }


    }

    private System.Collections.IEnumerator RicochetsRoutine(IList<LinkView> createdLinks, WaitForSeconds waitingPerRicochet, float damage, int ricochetQuantity)
    {
        // Struck enemies go into this list so that no enemy is hit twice in one chain.
        List<UnitEntity> ignoredListEntities = new List<UnitEntity>();    
                var enemy = GetEnemyFromPriority(Spider.Position, ignoredListEntities);
        if (enemy == null)
        {
            
            yield break;
        }
        
        ignoredListEntities.Add(enemy);
        var link = UnityEngine.Object.Instantiate(Description.Link);
        link.Init(Spider.PlayerPoint, enemy.Collision.transform);
        createdLinks.Add(link);
        // The lambda captures its own copy because link is reassigned for later jumps; capturing
        // link directly would make the timer destroy a later link instead.
        var Link = link;
        CoroutineHelper.LaunchTimer(Description.LinkLifeTime, () =>
        {
            createdLinks.Remove(Link);
            UnityEngine.Object.Destroy(Link.gameObject);
        });
        
        AudioToken?.Cancel();
        AudioToken = new CancellationTokenSource();
        AdvancedAudioManager.Play(Description.Sound, new AudioContext(Spider.Position, true, Spider.SpiderTransform), false,  AudioToken);
        HealthActions.Damage(this, enemy, damage, enemy.Position);
        yield return waitingPerRicochet;

        // The first target counts toward the limit, so a quantity of 3 gives one first hit plus at
        // most two jumps; a quantity of 1 or less gives just the first hit.
        while (ignoredListEntities.Count < ricochetQuantity)
        {
            // Searches from the last struck enemy's position, not the spider's.
            var nextEnemy = GetEnemyFromPriority(enemy.Position, ignoredListEntities);
            if (nextEnemy == null)
            {
                break;
            }
         
            link = UnityEngine.Object.Instantiate(Description.Link);
            link.Init(enemy.Collision.transform, nextEnemy.Collision.transform);
            createdLinks.Add(link);
            var Link1 = link;
            CoroutineHelper.LaunchTimer(Description.LinkLifeTime, () =>
            {
                createdLinks.Remove(Link1);
                UnityEngine.Object.Destroy(Link1.gameObject);
            });

            enemy = nextEnemy;
            ignoredListEntities.Add(enemy);
           
            
            
            HealthActions.Damage(this, enemy, damage, enemy.Position);
                  
                  
            yield return waitingPerRicochet;
        } 
        
        
        AudioToken?.Cancel();
        Log.w("Cancel");
    }   

    public void Init(Action<bool> changeCanActivateAbilityState)
    {
        ChangeCanActivateAbilityState = changeCanActivateAbilityState;
    }
    
    
    public void SetSpider(SpiderEntity spider)
    {
        Spider = spider;
    }

    public void SetFoe(FoeEntity foe)
    {
        Foe = foe;
    }
    
    
    
    
    /// <summary>
    /// Walks Priority in order and returns an enemy of the first description that has any unignored
    /// enemy within the relic distance of startPositionUnit, or null if none qualify.
    /// </summary>
    private UnitEntity GetEnemyFromPriority(Vector2 startPositionUnit, IList<UnitEntity> ignoreEntitiesList)
    {
        float distance = Description.Relic.GetValue(Description.DistanceTag);
        List<UnitEntity> enemyForLink = new List<UnitEntity>();
        for (int i = 0; i < Description.Priority.Count; i++)
        {
            int divider = -1;
            for (int j = 0; j < Foe.EnemyAIs.Count; j++)
            {
            
                var enemy = Foe.EnemyAIs[j].Unit as UnitEntity;
                if (Foe.EnemyAIs[j].CheckDescription(Description.Priority[i]))
                {
                    // Compares squared lengths against distance squared, which avoids a square
                    // root.
                    if ((startPositionUnit - Foe.EnemyAIs[j].Unit.Position).sqrMagnitude <distance*distance &&  !ignoreEntitiesList.Contains(enemy))
                    {
                        enemyForLink.Add(enemy);
                    }   
                    
                }
            }

            // The list stays empty when skipping, so results never mix across priorities.
            if (enemyForLink.Count == 0)
            {
                continue;
            }

            if (enemyForLink.Count>= 1)
            {
                if (enemyForLink.Count > 1)
                {
                    // With divider -1, a farther first element sorts after the nearer one, so
                    // index 0 is the enemy closest to the spider, even though range was measured
                    // from startPositionUnit.
                    enemyForLink.Sort((first, second) =>
                    {
                        if (Vector2.Distance(first.Position, Spider.Position) >
                            Vector2.Distance(second.Position,Spider.Position))
                        {
                            return -divider; 
                        }
                        
                        if (Vector2.Distance(first.Position, Spider.Position) <
                            Vector2.Distance(second.Position,Spider.Position))
                        {
                            return divider; 
                        }
                        return 0;
                    });    
                }
                return enemyForLink[0];
                
            }
        }
        return null;
    }

    private void OnDayStarted()
    {
        // Stops every stored coroutine, including running ricochet chains, then stops the current
        // sound.
        for (int i = 0; i < Coroutines.Count; i++)
        {
            CoroutineHelper.CancelCoroutine(Coroutines[i]);
        }

        Coroutines.Clear();
        AudioToken?.Cancel();
    }
    

    public bool IsLocked { get; set; } = false;
    public void Tick()
    {
        // Activation is allowed only when the ability is unlocked, a spider is set, and the spider
        // is immobilized, mobilized or able to dock.
        ChangeCanActivateAbilityState(!IsLocked && Spider != null && (Spider.CurrentStatus == SpiderEntity.SpiderStatus.Immobilized || Spider.CurrentStatus == SpiderEntity.SpiderStatus.Mobilized || Spider.CurrentStatus == SpiderEntity.SpiderStatus.CanDocking));
    }

    /// <summary>
    /// Defaults to a no-op so Tick works before Init supplies the real callback.
    /// </summary>
    private Action<bool> ChangeCanActivateAbilityState = _ => { };
    private List<UnityEngine.Coroutine> Coroutines = new List<UnityEngine.Coroutine>();

}
