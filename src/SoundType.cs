/*
 * Individual sound effects, from note cues and steps to win, lose and throw.
 */
using UnityEngine;

public enum SoundType
{
    NewNote,
    RemoveNote,
    IncorrectObject,
    CorrectObject,
    GrabObject,
    Time,
    Steps,
    Win,
    Lose,
    EndTime,
    IncorrectUI,
    objectToInventory,
    Throw
}
