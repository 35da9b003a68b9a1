/// <summary>
/// Commands for the audio system. PauseMenu sends MuteSounds when opening game settings, and when
/// hiding sound settings while paused.
/// </summary>
public enum SoundEvent
{
    NewNote,
    RemoveNote,
    StartTimeAlert,
    StopTimeAlert,
    RemoveTimeAlert,
    StopMusic,
    PlayMusic,
    FadeMusic,
    StopSounds,
    EndTime,
    IncorrectUI,
    BasketScore,
    ObjectToInventory,
    MuteMusic,
    UnmuteMusic,
    MuteSounds,
    UnmuteSounds,
    Win,
    Lose,
    Correct,
    IncorrectObject
}
