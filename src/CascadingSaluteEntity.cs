/*
 * Fires the ability's attack action when a hit takes the spider's health below a threshold
 * fraction, at most once per cooldown. Injection sets the description, adds a fragmentation
 * parameter of 1 and back-dates the last trigger. Unlock then applies talents and subscribes to
 * health changes, and Dispose removes that subscription. The entity serves as its own attack and
 * parameter provider: it aims left of the spider and rolls damage within a spread that talents
 * scale.
 */
using System;
using UnityEngine;
using Zenject;

public class CascadingSaluteEntity : TalentContainer, IPlayerAbility
                                   , IDependenceOnSpider, IParamsProvider
                                   , IAttackProvider, IDisposable, ITickable
{
    [Inject] private TalentInjector Injector;
    private SpiderEntity Spider;

    private CascadingSaluteDescription Description;
    private float LastTimeTrigger;

    /// <summary>
    /// The comparison is strict: with a Cooldown of 90 and a last trigger at 100 s, launching is
    /// allowed only after 190 s.
    /// </summary>
    private bool CanTrigger => Time.timeSinceLevelLoad - (LastTimeTrigger + Description.Cooldown) > 0;

    public bool IsLocked { get; set; }

    Vector2 IAttackProvider.AttackDirection => Vector2.left;
    Vector2 IAttackProvider.AttackPoint => Spider.Position + Vector2.left;

    [Inject]
    void SetDescription(CascadingSaluteDescription description)
    {
        AbilityDescription = description;

        Description = description;

        Description.OnUnlock += Unlock;
        
        SetParameter(Description.FragmentationParam, 1f);

        // A value of minus Cooldown makes CanTrigger true as soon as any time has passed since the
        // level loaded.
        LastTimeTrigger = -Description.Cooldown;
    }

    public void Unlock()
    {
        Description.OnUnlock -= Unlock;
        
        Injector.ImplementContainers(this);

        Spider.HealthInternal.OnChanged += HeroHealthChanged;
    }

    public void Dispose()
    {
        Spider.HealthInternal.OnChanged -= HeroHealthChanged;
        // Unlock already unsubscribed itself, so this removal is needed only when the ability was
        // never unlocked.
        if (!Description.IsUnlocked) Description.OnUnlock -= Unlock;
        Description.IsUnlocked = false;
    }

    public void Tick()
    {
    }

    private  void TryLaunch()
    {
        if (!CanTrigger || IsLocked) return;

        AdvancedAudioManager.Play(Description.FlyBomb);
        
        Description.AttackAction.Handle(this, this);
        
        LastTimeTrigger = Time.timeSinceLevelLoad;

    }

    private void HeroHealthChanged(HealthChangeContext context)
    {
        // The launch happens only on damage that crosses the threshold: the ratio must be below it
        // after the hit and above it before, with the delta added back. A hit that starts exactly
        // at the threshold does not launch.
        if (context.Delta < 0 &&
            Spider.HealthInternal.Current / Spider.HealthInternal.Delta < Description.HealthThreshold &&
            (Spider.HealthInternal.Current + -context.Delta) / Spider.HealthInternal.Delta >
            Description.HealthThreshold)
        {
            TryLaunch();
        }
    }

    #region IParamsProvider

    float IParamsProvider.AccumulateParameter(TalentParameterTag parameter)
            => AccumulateParameter(parameter);

    float IParamsProvider.ApplyParameter(TalentParameterTag parameter, float value)
            => ApplyParameter(parameter, value);

    bool IParamsProvider.HasParameter(TalentParameterTag parameter)
            => HasParameter(parameter);

    #endregion

    #region Attack Provider

    public virtual float GetDamage(Vector2 damageSpread, TalentParameterTag tag)
    {   
            // Rolls uniformly between spread.x and spread.y, then scales by the tag: a roll of 14
            // with one 0.5 entry gives 21.
            var value = UnityEngine.Random.Range(damageSpread.x, damageSpread.y);

            return ApplyParameter(tag, value);
    }
    #endregion

    #region TalentContainer

    protected override void OnParametersChanged()
    {
    }

    #endregion

    #region IDependenceOnSpider

    void IDependenceOnSpider.SetSpider(SpiderEntity spider) => Spider = spider;
    
    #endregion
}
