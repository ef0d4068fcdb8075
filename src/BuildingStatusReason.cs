/// <summary>
/// The reason shown on a building's status label; None hides the label.
/// </summary>
public enum BuildingStatusReason
{
    None,
    UnderConstruction,
    Working,
    NoRoadConnection,
    NoWorkers,
    NoInputResources,
    Damaged,
    Destroyed
}
