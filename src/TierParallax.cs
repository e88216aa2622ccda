/*
 * Chooses a weather from the allowed list and pushes it to every ITierParallaxPart under Panel,
 * then announces it. With an empty list, every method returns Day and changes nothing.
 */
using System;
using System.Linq;
using UnityEngine;

public class TierParallax : MonoBehaviour
{
    [SerializeField] private WeatherType[] Weathers;
    [SerializeField] private Transform Panel;

    public WeatherType CurrentWeather;
    public event Action<WeatherType> OnChangeWeather = delegate { };

    /// <summary>
    /// The pick is uniform. Random.Range with ints excludes the upper bound, so every index is
    /// valid.
    /// </summary>
    public WeatherType Change()
    {
        if (Weathers.Length == 0)
            return WeatherType.Day;

        var index = UnityEngine.Random.Range(0, Weathers.Length);
        return Change(Weathers[index]);
    }

    /// <summary>
    /// An unsupported weather falls back to a random one from the list.
    /// </summary>
    public WeatherType TryChange(WeatherType weather)
    {
        if (Weathers.Length == 0)
            return WeatherType.Day;

        return Weathers.Contains(weather) ? Change(weather) : Change();
    }

    /// <summary>
    /// This overload does not check that weather is in Weathers; it only checks that the list is
    /// not empty.
    /// </summary>
    public WeatherType Change(WeatherType weather)
    {
        if (Weathers.Length == 0)
            return WeatherType.Day;

        // Only direct children of Panel and their direct children are searched, and one part per
        // object, so deeper parts are not updated.
        foreach (Transform child in Panel)
        {
            if (child.gameObject.TryGetComponent(out ITierParallaxPart part))
                part.ApplyWeather(weather);
            if (child.childCount > 0)
            {
                foreach (Transform childchild in child)
                {
                    if (childchild.gameObject.TryGetComponent(out ITierParallaxPart childpart))
                        childpart.ApplyWeather(weather);
                }
            }

        }

        // The event fires before CurrentWeather is updated, so handlers still read the previous
        // value there.
        OnChangeWeather(weather);
        CurrentWeather = weather;
        return weather;
    }
}
