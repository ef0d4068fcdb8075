/// <summary>
/// Stages a building passes through, from construction to destruction.
/// </summary>
public enum BuildingLifecycleState
{
    UnderConstruction,
    Active,
    Damaged,
    Destroyed
}
