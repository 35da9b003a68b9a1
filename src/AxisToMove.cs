/// <summary>
/// Selects one of the three axes, X, Y or Z, to move along.
/// </summary>
public enum AxisToMove
{
    X,
    Y,
    Z
}
