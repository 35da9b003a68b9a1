using PixelCrushers.DialogueSystem;

/// <summary>
/// The dialogue continue button that SpeedUpText presses on Skip: a line still being typed is
/// completed at once, otherwise the conversation moves on to its next line.
/// </summary>
public class StandardUIContinueButtonSpeedUp : StandardUIContinueButtonFastForward
{
}
