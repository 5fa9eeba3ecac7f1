/*
 * Pushes this component's weather type to the injected WeatherManager once, when the object
 * starts.
 */
using Svelto.IoC;
using UnityEngine;

public class WeatherSetter : MonoBehaviour
{
    public WeatherType weatherType;

    [Inject(true)]
    internal WeatherManager weatherManager { private get; set; }

    private void Start()
    {
        weatherManager.SetWeatherType(weatherType);
    }
}
