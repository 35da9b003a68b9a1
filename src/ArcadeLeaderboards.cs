/// <summary>
/// Four arcade leaderboard choices: three difficulty levels plus DUROS.
/// </summary>
public enum ArcadeLeaderboards
{
    EASY, 
    MEDIUM, 
    HARD, 
    DUROS
}
