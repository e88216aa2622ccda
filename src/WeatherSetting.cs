/*
 * Balance values read by WeatherEntity: the hero's x threshold and the cooldown between random
 * changes, in seconds.
 */
using Balance;
using Newtonsoft.Json;
using UnityEngine;

public class WeatherSetting : BalanceObject
{
    public float WeatherChangePosX = 16;
    public float Cooldown = 128f;
}
