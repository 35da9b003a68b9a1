/// <summary>
/// Three states an AI can be in: idle, scared or patrolling.
/// </summary>
public enum AIStatus
{
    IDLE,
    SCARED,
    PATROL
}
