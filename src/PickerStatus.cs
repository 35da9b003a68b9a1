/// <summary>
/// Grab states: idle, grabbing in progress, and grabbed.
/// </summary>
public enum PickerStatus
{
    IDLE,
    GRABBING,
    GRABBED
}
