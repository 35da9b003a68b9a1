/// <summary>
/// The two input device kinds; PauseMenu hides the cursor whenever CONTROLLER is current.
/// </summary>
public enum PlayerDevices
{
    KEYBOARD,
    CONTROLLER
}
