/// <summary>
/// Weather kinds: sunny, rain, snow and fog, plus confetti and stars.
/// </summary>
public enum WeatherType
{
    Sunny,
    Rain, 
    Snow,
    Fog,
    Confetti,
    Stars
}
