/// <summary>
/// Quarter turns around the vertical axis; the value is the number of 90 degree steps.
/// </summary>
public enum FootprintRotation
{
    Degrees0 = 0,
    Degrees90 = 1,
    Degrees180 = 2,
    Degrees270 = 3
}
