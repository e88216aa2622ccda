/*
 * A parallax part that plays a weather animation on its Animator, or stops it when the weather is
 * not supported.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TierParallaxFx : MonoBehaviour, ITierParallaxPart
{
    private const string StopTriggerKey = "OnStop";

    [SerializeField] private List<WeatherType> Variants;

    private Animator AnimatorCached;

    public WeatherType Weather { get; private set; }

    private Animator Animator
    {
        get
        {
            if (!AnimatorCached)
                AnimatorCached = GetComponent<Animator>();
            return AnimatorCached;
        }
    }

    /// <summary>
    /// A supported weather fires the trigger of the same name. For example, Rain fires "Rain". Any
    /// other weather fires OnStop and leaves Weather unchanged.
    /// </summary>
    public void ApplyWeather(WeatherType weather)
    {
        if (Variants.Contains(weather))
        {
            Weather = weather;
            Animator.SetTrigger(weather.ToString());
        }
        else
            Animator.SetTrigger(StopTriggerKey);
    }
}
