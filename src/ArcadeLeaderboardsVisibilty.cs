/// <summary>
/// Three leaderboard scopes: friends only, global around the user, or global.
/// </summary>
public enum ArcadeLeaderboardsVisibilty
{
    FRIENDS,
    GLOBALAROUNDUSER,
    GLOBAL
}
