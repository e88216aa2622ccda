/// <summary>
/// Reports a parallax part's current weather and applies a new weather type to it.
/// </summary>
public interface ITierParallaxPart
{
	WeatherType Weather { get; }
	void ApplyWeather(WeatherType weather);
}
