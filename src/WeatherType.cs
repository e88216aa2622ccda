/// <summary>
/// Enumerates weather states: day, night, rain, snow and dawn, with Day as the default zero value.
/// </summary>
public enum WeatherType
{
	Day,
	Night,
	Rain,
	Snow,
	Dawn
}
