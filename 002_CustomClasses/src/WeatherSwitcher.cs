/*
 * Shows the assigned particle system only while the weather is snow, registering for weather
 * changes on Start and unregistering on OnDestroy; with no particle system assigned, changes are
 * ignored.
 */
using Svelto.IoC;
using UnityEngine;

public class WeatherSwitcher : MonoBehaviour
{
    public ParticleSystem particleSystem;

    [Inject(true)]
    internal WeatherManager weatherManager { private get; set; }

    private void Start()
    {
        weatherManager.RegisterOnWeatherChange(WeatherChanged);
    }

    private void OnDestroy()
    {
        weatherManager.UnregisterOnWeatherChange(WeatherChanged);
    }

    private void WeatherChanged(WeatherType weatherType)
    {
        if (particleSystem != null)
        {
            particleSystem.gameObject.SetActive(weatherType == WeatherType.snow);
        }
    }
}
