/*
 * Maps one weather type to a sprite texture and a colour in a serializable value.
 */
using System;
using UnityEngine;

[Serializable]
public struct WeatherPartVariant
{
	public WeatherType Weather;
	public Sprite Texture;
	public Color Color;
}
