/*
 * Passive relic effect checked every tick: while the hero stays within the relic's distance value
 * of the spider's player point, but more than one unit away, it shows a link between them, raises
 * the drilling ability's damage modifier and the hero's speed modifier, and plays an idle sound.
 * SetSpider, InjectHero and SetFuncSet must all have run before the first Tick with a bought tier,
 * since Tick reads Spider, Hero and Drilling. IsInRadius records whether the bonuses are applied,
 * so each entry adds them once and each exit removes them once.
 */
using System;
using System.Threading;
using UnityEngine;
using Zenject;

public class EnergyConnectionAbility : IPlayerAbility, IShopAbility, IDependenceOnSpider, IDependenceOnPlayer, ITickable, IDependenceOnAnotherAbility
{
    [Inject]
    private EnergyConnectionDescription Description;
    
    private SpiderEntity Spider;
    private IUnitEntity  Hero;
    private UnitDrillingEntity Drilling;
    private LinkView     Line;
    private CancellationTokenSource AudioToken;
    /// <summary>
    /// True exactly while the force and speed bonuses are applied.
    /// </summary>
    private bool                    IsInRadius;
    
    public string Id => Description.Relic.Id;

    public float Activate()
    {
        return 0;
    }

    public void Init(Action<bool> changeCanActivateAbilityState)
    {
        
    }

    public void SetSpider(SpiderEntity spider)
    {
        Spider = spider;
    }

    public void InjectHero(PlayerEntity player, IUnitEntity hero)
    {
        Hero = hero;
    }

    public void Tick()
    {
        if (!Description.Relic.CurrentAbility)
        {
            return;
        }

        // Squared distances avoid a square root. Example: a radius value of 5 gives a limit of 25,
        // so a hero 3 units away (9) is linked, while one 6 units away (36) or 0.5 units away
        // (0.25, at most 1) is not.
        var squardDistance = (Hero.Position - (Vector2)Spider.PlayerPoint.position).sqrMagnitude;
        var radius = Description.Relic.GetValue(Description.DistanceTag);
        if (squardDistance > radius * radius || squardDistance <= 1)
        {
            if (IsInRadius)
            {
                // Bonuses are undone only if entry applied them; the force value is truncated to
                // int the same way as when it was added.
                Drilling.CustomDamageModifier -= (int)Description.Relic.GetValue(Description.ForceTag);
                Hero.SetMovingSpeedModifier(Hero.MovingSpeedModifier - Description.Relic.GetValue(Description.SpeedTag));
                AudioToken?.Cancel();
            }

            if (Line != null)
            {
                Line.gameObject.SetActive(false);
            }

            IsInRadius = false;
            return;
        }
        
        // The link view is created on the first connection and afterwards only shown or hidden.
        if (Line == null)
        {
            Line = UnityEngine.Object.Instantiate(Description.LinkPrefab, Spider.Position, Quaternion.identity);
            Line.Init(Spider.PlayerPoint, Hero.Collision.transform);
        }
        Line.gameObject.SetActive(true);

        if (IsInRadius)
        {
            return;
        }
        
        IsInRadius = true;
        // The idle sound starts only when none is running; cancelling AudioToken on exit is what
        // stops it.
        if (AudioToken == null || AudioToken.IsCancellationRequested)
        {
            AudioToken = new CancellationTokenSource();
            AdvancedAudioManager.Play(Description.IdleAudioClip, new AudioContext(), false, AudioToken);
        }

        Drilling.CustomDamageModifier += (int)Description.Relic.GetValue(Description.ForceTag);
        Hero.SetMovingSpeedModifier(Hero.MovingSpeedModifier + Description.Relic.GetValue(Description.SpeedTag));
    }

    public void SetFuncSet(Func<Type, IPlayerAbility> func)
    {
        // Resolves the drilling ability by type; Tick adds to and subtracts from its
        // CustomDamageModifier.
        Drilling = (UnitDrillingEntity)func.Invoke(typeof(UnitDrillingEntity));
    }

    public bool IsLocked { get; set; }
}
