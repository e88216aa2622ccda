/*
 * Each time the spider reports a cave opening, fires a rocket that flies right from the spider
 * and, on touching a tilemap layer, destroys cells in a radius, adds the freed resources to the
 * level and plays an explosion. SetSpider subscribes to the spider event and SetWorld supplies the
 * world used both to skip story dungeon branches and to destroy cells, so both must be set before
 * the event fires. The rocket reports its trigger contact back through OnHandleTriggerEnter, which
 * destroys it and so ends the flying coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Physics;
using UnityEngine;
using Zenject;

public class ExplosiveMiningAbility : IPlayerAbility, IShopAbility, IDependenceOnSpider, IDisposable, ICollisionTriggerEnter, IDependenceOnWorld
{
    [Inject]
    private ExplosiveMiningAbilityDescription  Description;
    
    private SpiderEntity Spider;
    private WorldEntity World;
    private Vector3      Direction = Vector3.right;
    /// <summary>
    /// Starts at float.MinValue so the first cave opening always passes the cooldown check.
    /// </summary>
    private float        LastShotTime = float.MinValue;
    private CancellationTokenSource Source;
    
    public string Id => Description.Relic.Id;

    public float Activate()
    {
        return Description.Relic.GetValue(Description.CooldownTag);
    }

    public void Init(Action<bool> changeCanActivateAbilityState)
    {
        
    }

    public void SetSpider(SpiderEntity spider)
    {
        Spider = spider;
        spider.onCaveOpening += OnCaveOpening;
        
    }
    private void OnCaveOpening()
    {
        // Skips when no tier is bought or the cooldown has not passed. Example: with cooldown 10
        // and LastShotTime 100, at time 105 the check is 95 < 100 and returns; from time 110 it
        // fires.
        if (!Description.Relic.CurrentAbility || Time.time - Description.Relic.GetValue(Description.CooldownTag) < LastShotTime)
        {
            return;
        }

        if (World.CurrentBranch is StoryDungeonBranchEntity)
        {
            return;
        }
        
        // The cooldown counts from the event, not from the spawn 0.8 seconds later.
        LastShotTime = Time.time;
        CoroutineHelper.LaunchCoroutine(RocketFlyingRoutine());
    }

    private IEnumerator RocketFlyingRoutine()
    {
        yield return new WaitForSeconds(0.8f);
        var rocket = UnityEngine.Object.Instantiate(Description.Rocket, Spider.Position, Quaternion.identity);
        Source = new CancellationTokenSource();
        AdvancedAudioManager.Play(Description.FlySound, new AudioContext(), true, Source);
        rocket.SetHandlerEnter(this);
        var speed = Description.Relic.GetValue(Description.Speed);
        // Unity's null check turns false once the trigger handler destroys the rocket, ending the
        // loop. Each step moves by speed without delta time, so the value is a distance per
        // physics step.
        while (rocket)
        {
            rocket.transform.position += Direction * speed;
            yield return new WaitForFixedUpdate();
        }
    }

    public void Dispose()
    {
        Source?.Cancel();
        // Unsubscribes so the disposed ability no longer reacts to the spider.
        Spider.onCaveOpening -= OnCaveOpening;
    }

    public void OnHandleTriggerEnter(CollisionTriggerBase trigger, Collider2D collision)
    {
        // Contacts outside the tilemap mask are ignored and the rocket keeps flying.
        if (!Description.TilemapLayerMask.Contains(collision.gameObject.layer))
        {
            return;
        }

        var radius = Description.Relic.GetValue(Description.ExplosionRadiusTag);
        // Radius and damage are truncated to int before cells are destroyed.
        var destroyedResources = World.CurrentBranch.DestroyPerRadius(out var destroyedCells, trigger.transform.position, (int)radius, true, (int)Description.Relic.GetValue(Description.DamageTag));
        if (destroyedResources.Count > 0)
        {
            World.LevelResources.AddRange(destroyedResources);
        }
        Source?.Cancel();
        RenderExplosion(trigger.transform.position, radius);
        trigger.RemoveHandlerEnter(this);
        UnityEngine.Object.Destroy(trigger.gameObject);

    }

    public void SetWorld(WorldEntity world)
    {
        World = world;
    }

    public bool IsLocked { get; set; }

    private void RenderExplosion(Vector2 position, float radius)
    {
        var explosion = UnityEngine.Object.Instantiate(Description.ExplosionFx);
        explosion.transform.position = position;
        explosion.BlowUp(radius);
        AdvancedAudioManager.Play(Description.ExplosionSound, new AudioContext(position));
    }
}
