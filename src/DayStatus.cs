/// <summary>
/// Four phases of the day cycle: dawn, day, dusk and night.
/// </summary>
public enum DayStatus
{
    DAWN,
    DAY,
    DUSK,
    NIGHT
}
