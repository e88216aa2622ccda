/*
 * Keeps this object's parallax weather matched to a parallax found in the scene by the prefab's
 * name. At Start it copies that parallax's current weather, then follows each weather-change event
 * until it is destroyed, when it unsubscribes.
 */
using System;
using System.Linq;
using UnityEngine;

public class ChangeWeatherHandler : MonoBehaviour
{
    [SerializeField] private TierParallax ParallaxPrefab;
    [SerializeField] private TierParallax SelfParallax;

    private TierParallax SuchParallax;

    private void Start()
    {
        // A substring test on object names, so the first scene parallax whose name contains the
        // prefab's name is used.
        SuchParallax = FindObjectsOfType<TierParallax>().FirstOrDefault(x => x.name.Contains(ParallaxPrefab.name));
        if (!SuchParallax)
        {
            Debug.LogError("Not finding parallax with name " + ParallaxPrefab.name);
            return;
        }

        SuchParallax.OnChangeWeather += OnChangeParallax;
        // Applied once by hand so the view is correct before any change event fires.
        OnChangeParallax(SuchParallax.CurrentWeather);
    }

    private void OnDestroy()
    {
        if (SuchParallax)
        {
            SuchParallax.OnChangeWeather -= OnChangeParallax;
        }
    }

    private void OnChangeParallax(WeatherType weather)
    {
        SelfParallax.Change(weather);
    }
}
