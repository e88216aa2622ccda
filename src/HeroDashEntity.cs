/*
 * Gives the hero a timed dash: relic input 0 adds a speed bonus for Lifetime seconds, after which
 * Tick removes exactly that bonus. The cooldown starts with the dash. Tick reports progress to
 * listeners such as the panel created on unlock, and unlocking needs the hero already set through
 * InjectHero.
 */
using System;
using UnityEngine;
using Zenject;


public class HeroDashEntity : TalentContainer, IPlayerAbility, IDependenceOnPlayer, IDisposable, ITickable
{
  private const string DashStartTriggerKey = "OnDashStart";
  private const string DashFinishTriggerKey = "OnDashFinish";

  [Inject] private TalentInjector Injector;
  [Inject] private IRelicInput RelicInput;

  private HeroDashDescription Description;
  private UnitEntity Hero;
  private float Cooldown;
  private float Speed;
  private float Lifetime;
  private float LastUseTime;
  private float CurrentSpeedModifier;
  private bool IsActive;

  private bool CanBeUsed => Time.timeSinceLevelLoad - (LastUseTime + Cooldown) > 0;
  /// <summary>
  /// With a 4-second cooldown, 1 second after a dash gives 0.25.
  /// </summary>
  public float Progress => Mathf.Clamp(Time.timeSinceLevelLoad - LastUseTime, 0, Cooldown) / Cooldown;


  [Inject]
  private void SetDescription(HeroDashDescription description)
  {
    AbilityDescription = description;
    Description = description;
    Description.OnUnlock += Unlock;

    OnParametersChanged();
    // Placed after OnParametersChanged because Cooldown must be computed first; starting at
    // -Cooldown makes the cooldown count as already elapsed at level start.
    LastUseTime = -Cooldown;
  }

  public void Unlock()
  {
    Description.OnUnlock -= Unlock;
    Injector.ImplementContainers(this);
    RelicInput.OnRelicInput += TryActivateAbility;

    HeroDashUI panelUI = GameObject.Instantiate(Description.PrefabUI);
    Hero.PickUp(panelUI.transform);
    panelUI.Init(this);
  }

  private void TryActivateAbility(int value)
  {
    if (value != 0) return;
    DoDash();
  }

  private void DoDash()
  {
    if (IsActive) return;
    if (!CanBeUsed) return;

    if (Hero.MovingDirection.sqrMagnitude > 0)
    {
      Hero.SetState(DashStartTriggerKey);

      // The bonus is remembered so RevertSpeed subtracts exactly this amount and leaves other
      // speed modifiers on the hero intact.
      CurrentSpeedModifier = Speed;
      Hero.SetMovingSpeedModifier(Hero.MovingSpeedModifier + CurrentSpeedModifier);
      LastUseTime = Time.timeSinceLevelLoad;
      IsActive = true;
    }
  }

  void ITickable.Tick()
  {
    if (Description.IsUnlocked && !CanBeUsed)
      OnUpdateProgress(Progress);

    if (IsActive)
    {
      // This fires after any cooldown report in the same tick, so listeners end on the remaining
      // dash fraction: with Lifetime 0.5, 0.2 seconds in gives 0.6.
      OnUpdateProgress(Mathf.Clamp(LastUseTime + Lifetime - Time.timeSinceLevelLoad, 0, Lifetime) / Lifetime);

      if (Time.timeSinceLevelLoad > LastUseTime + Lifetime)
      {
        IsActive = false;
        Hero?.SetState(DashFinishTriggerKey);
        RevertSpeed();
      }
    }
  }

  private void RevertSpeed()
  {
    // Zeroing the stored bonus makes a second call, such as from Dispose after the dash has ended,
    // do nothing.
    if (CurrentSpeedModifier > 0)
    {
      Hero.SetMovingSpeedModifier(Hero.MovingSpeedModifier - CurrentSpeedModifier);
      CurrentSpeedModifier = 0;
    }
  }

  public bool IsLocked { get; set; }
  public event Action<float> OnUpdateProgress = delegate { };

  protected override void OnParametersChanged()
  {
    Cooldown = ApplyParameter(Description.CooldownParam, Description.Cooldown);
    Speed = ApplyParameter(Description.SpeedParam, Description.SpeedModifier);
    Lifetime = ApplyParameter(Description.TimeParam, Description.Time);
  }

  void IDependenceOnPlayer.InjectHero(PlayerEntity player, IUnitEntity hero) => Hero = hero as UnitEntity;

  void IDisposable.Dispose()
  {
    if (Hero != null) RevertSpeed();
    if (RelicInput != null) RelicInput.OnRelicInput -= TryActivateAbility;

    // Unlock removes its own handler, so it only needs removing here when unlocking never
    // happened.
    if (!Description.IsUnlocked)
      Description.OnUnlock -= Unlock;

    Description.IsUnlocked = false;
  }
}
