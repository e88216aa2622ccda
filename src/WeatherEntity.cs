/*
 * Drives the session's weather. It picks a random weather at start, then again whenever the
 * cooldown has passed and the hero is beyond an x threshold. It carries the current weather over
 * to each new tier once that tier's parallax is ready, and mirrors rain and snow into the spider's
 * state.
 */
using System;
using Zenject;

public class WeatherEntity : SessionEntityBase
{
    [Inject] private PlayerEntity Player;
    [Inject] private WorldEntity World;
    [Inject] private SpiderEntity Spider;
    [Inject] private WeatherSetting Settings;

    private TierEntity CurrentTier;
    private WeatherType CurrentWeather;
    private float ChangeWeatherTime;

    /// <summary>
    /// This compares against the absolute deadline that ChangeToRandom sets.
    /// </summary>
    private bool IsTimeToChange => UnityEngine.Time.timeSinceLevelLoad > ChangeWeatherTime;
    private bool IsHeroInMine => Player.HeroEntity.Position.x > Settings.WeatherChangePosX;


    public override void PostInit()
    {
        // CurrentTier must be set before ChangeToRandom, which reads it.
        CurrentTier = World.Wall.CurrentTier;
        ChangeToRandom();
        World.Wall.OnChangeTier += OnTierChanged;
    }

    public override void Deinit(Action callback)
    {
        World.Wall.OnChangeTier -= OnTierChanged;
        // Removing a handler that was never added, or was already removed, is harmless for C#
        // events.
        CurrentTier.OnTierParallaxInited -= ChangeToSame;
        base.Deinit(callback);
    }

    private void OnTierChanged(TierEntity from, TierEntity to)
    {
        CurrentTier = to;
        // The weather is applied only after the new tier raises OnTierParallaxInited, not at the
        // moment the tier changes.
        to.OnTierParallaxInited += ChangeToSame;
    }

    public override void Tick()
    {
        if (IsTimeToChange && IsHeroInMine)
            ChangeToRandom();
    }

    private void ChangeToSame()
    {
        // The handler unsubscribes itself, so it fires once per tier change.
        CurrentTier.OnTierParallaxInited -= ChangeToSame;
        
        var was = CurrentWeather;
        // This re-applies the current weather and does not reset the cooldown.
        CurrentWeather = CurrentTier.UpdateTierParallax(CurrentWeather);
        UpdateSpiderState(was, CurrentWeather);
    }

    private void ChangeToRandom()
    {
        var was = CurrentWeather;
        CurrentWeather = CurrentTier.UpdateTierParallax();
        // For example, a change at 10 s with the default 128 s cooldown blocks the next random
        // change until after 138 s.
        ChangeWeatherTime = UnityEngine.Time.timeSinceLevelLoad + Settings.Cooldown;
        UpdateSpiderState(was, CurrentWeather);
    }

    /// <summary>
    /// This first clears the state of a rain or snow weather that has ended, then sets the new one.
    /// For example, going from Rain to Snow calls SetRainState(false) and then SetSnowState(true).
    /// Staying on Snow calls SetSnowState(true) again.
    /// </summary>
    private void UpdateSpiderState(WeatherType was, WeatherType now)
    {
        //Убираем
        if (was == WeatherType.Rain && now != WeatherType.Rain)
            Spider.SetRainState(false);
        else if (was == WeatherType.Snow && now != WeatherType.Snow)
            Spider.SetSnowState(false);

        if (now == WeatherType.Snow)
        {
            Spider.SetSnowState(true);
            return;
        }
        if (now == WeatherType.Rain)
        {
            Spider.SetRainState(true);
            return;
        }
    }
}
