using Balance;
using UnityEngine;

/// <summary>
/// Tuning of the game clock.
/// </summary>
public class TimeSettings : BalanceObject
{
    [Tooltip("Seconds of game time from the start of a day to its end (the night).")]
    public float DayDuration = 180f;
}
