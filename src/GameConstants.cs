/*
 * Collects fixed tuning values in one static class. These cover the duro symbol, the medium and
 * hard unlock amounts, arcade and story scoring, note time limits, difficulty score multipliers,
 * hand weight thresholds, minimum hand movement and rotation percentages, and the tooltip delay.
 */
using UnityEngine;

internal static class GameConstants
{
    public const string duroSymbol = "Ð";
    public const int MEDIUMUNLOCKS = 5000;
    public const int HARDUNLOCKS = 17000;

    public const int arcadePositiveNoteScore = 100;
    public const int arcadeExpiredNoteScore = 100;
    public const int arcadeIncorrectObjectScore = 50;
    public const int ratScore = 10;
    public const int arcadeHardNoteSeconds = 70;
    public const int storeHardNoteSeconds = 90;
    public const float mediumScoreBonus = 1.1f;
    public const float hardScoreBonus = 2f;

    /// <summary>
    /// Story mode uses the same note scores as arcade but gives 0 instead of 50 for an incorrect
    /// object.
    /// </summary>
    public const int storyPositiveNoteScore = 100;
    public const int storyExpiredNoteScore = 100;
    public const int storyIncorrectObjectScore = 0;

    public const float weightInHandsThresholdMovement = 3;
    public const float weightInHandsThresholdRotation = 1.5f;
    public const float minimumHandsMovementPercentage = 0.7f;
    public const float minimumHandsRotationPercentage = 0.3f;

    public const float timeToShowTooltip = 0.5f;
}
