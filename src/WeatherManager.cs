/*
 * Activates only the particle system that matches the current weather type and turns the others
 * off. It applies the serialized weather on Awake and exposes the last-awoken instance through a
 * static field.
 */
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
    [SerializeField] public WeatherType currentWeather;
    [SerializeField] public ParticleSystem rain, snow, confetti, stars;
    public static WeatherManager instance;

    private void Awake()
    {
        UpdateWeather(currentWeather);
        instance = this;
    }

    public void UpdateWeather(WeatherType weather)
    {
        currentWeather = weather;
        // Without rain or snow nothing is toggled, though currentWeather is still stored; confetti
        // and stars are optional.
        if (rain == null || snow == null)
        {
            return;
        }
        rain.gameObject.SetActive(currentWeather == WeatherType.Rain);
        snow.gameObject.SetActive(currentWeather == WeatherType.Snow);
        if (confetti != null) confetti.gameObject.SetActive(currentWeather == WeatherType.Confetti);
        if (stars != null) stars.gameObject.SetActive(currentWeather == WeatherType.Stars);
    }
}
