/// <summary>
/// Music choices, including NONE for no music.
/// </summary>
public enum MusicType
{
    MainMenu, 
    ArcadeLoop, 
    CalmMusic, 
    SpacialLoop,
    IntenseLoop,
    NONE,
    Payroll
}
