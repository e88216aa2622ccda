using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

/// <summary>
/// The project-wide game clock: raises OnTick every frame, runs the day (OnDayTick with its progress) until
/// the night, which lasts until NextDay, and keeps the keyed pause: time stays paused until every key that
/// paused it has played. A paused or frozen clock stops the game's time scale. The days run only while a game
/// session runs: from its PostInit, which starts the first day, until the clock is deinited with the session.
/// </summary>
public class TimeEntity : SessionEntityBase, ITickable
{
    private readonly TimeSettings Settings;
    private readonly HashSet<object> PauseKeys = new HashSet<object>();

    private bool IsFreezed;
    private bool IsProgressPaused;
    private bool IsRunning;
    private float DayTime;

    public event Action OnTick;
    public event Action<float> OnDayTick;
    public event Action OnDayStarted;
    public event Action<int> OnDayEnded;
    public event Action<bool> OnPauseStateChanged;

    public int Day { get; private set; }
    public bool IsNight { get; private set; }
    public bool IsPaused => IsFreezed || PauseKeys.Count > 0;

    /// <summary>
    /// Day progress from 0 to 1.
    /// </summary>
    public float DayProgress => Settings.DayDuration > 0 ? Mathf.Clamp01(DayTime / Settings.DayDuration) : 1f;

    public TimeEntity(TimeSettings settings)
    {
        Settings = settings;
    }

    public override void PostInit()
    {
        base.PostInit();
        Day = 0;
        DayTime = 0;
        IsNight = false;
        IsProgressPaused = false;
        IsRunning = true;
    }

    public override void Deinit(Action callback)
    {
        IsRunning = false;
        base.Deinit(callback);
    }

    /// <summary>
    /// The paused state is true while the key is among those that paused the clock.
    /// </summary>
    public bool IsTutorPause(object key) => PauseKeys.Contains(key);

    public void Pause(object key) => ChangePause(() => PauseKeys.Add(key));

    public void Play(object key) => ChangePause(() => PauseKeys.Remove(key));

    public void Freeze(bool isFreezed) => ChangePause(() => IsFreezed = isFreezed);

    public void PauseProgress(bool isPaused) => IsProgressPaused = isPaused;

    public void ResetDayProgress()
    {
        DayTime = 0;
        OnDayTick?.Invoke(0);
    }

    /// <summary>
    /// Ends the day at once.
    /// </summary>
    public void NextNight()
    {
        if (IsNight)
            return;

        DayTime = Settings.DayDuration;
        IsNight = true;
        OnDayEnded?.Invoke(Day);
    }

    public void NextDay()
    {
        Day++;
        DayTime = 0;
        IsNight = false;
        OnDayStarted?.Invoke();
    }

    void ITickable.Tick()
    {
        if (IsRunning && !IsNight && !IsProgressPaused && !IsPaused)
        {
            DayTime += Time.deltaTime;
            OnDayTick?.Invoke(DayProgress);
            if (DayTime >= Settings.DayDuration)
                NextNight();
        }

        OnTick?.Invoke();
    }

    private void ChangePause(Action change)
    {
        var wasPaused = IsPaused;
        change();
        if (wasPaused == IsPaused)
            return;

        Time.timeScale = IsPaused ? 0f : 1f;
        OnPauseStateChanged?.Invoke(IsPaused);
    }
}
