/*
 * A parallax part that swaps its sprite and colour to the variant that matches the applied
 * weather.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class TierParallaxPart : MonoBehaviour, ITierParallaxPart
{
    [SerializeField] private List<WeatherPartVariant> Variants;

    private SpriteRenderer RendererCached;

    public WeatherType Weather { get; private set; }

    private SpriteRenderer Renderer
    {
        get
        {
            if (!RendererCached)
                RendererCached = GetComponent<SpriteRenderer>();
            return RendererCached;
        }
    }

    /// <summary>
    /// The first variant with a matching weather wins. If none matches, the sprite, the colour and
    /// Weather all stay as they were.
    /// </summary>
    public void ApplyWeather(WeatherType weather)
    {
        for (int i = 0; i < Variants.Count; i++)
        {
            if (Variants[i].Weather == weather)
            {
                Weather = weather;
                Renderer.sprite = Variants[i].Texture;
                Renderer.color = Variants[i].Color;
                break;
            }
        }
    }
}
