/// <summary>
/// Weather of the dynamic background, from clear to stormy.
/// </summary>
public enum WeatherType
{
	Good,
	Medium,
	Bad
}
