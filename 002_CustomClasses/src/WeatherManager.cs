using System;

/// <summary>
/// The map's weather: set by the scene, followed by whatever changes with it.
/// </summary>
internal sealed class WeatherManager
{
	WeatherType _weatherType = WeatherType.none;
	event Action<WeatherType> _onWeatherChange = delegate { };

	/// <summary>
	/// The listener also hears the current weather at once.
	/// </summary>
	public void RegisterOnWeatherChange(Action<WeatherType> onWeatherChange)
	{
		_onWeatherChange += onWeatherChange;
		onWeatherChange(_weatherType);
	}

	public void UnregisterOnWeatherChange(Action<WeatherType> onWeatherChange)
	{
		_onWeatherChange -= onWeatherChange;
	}

	public void SetWeatherType(WeatherType weatherType)
	{
		_weatherType = weatherType;
		_onWeatherChange(weatherType);
	}
}
