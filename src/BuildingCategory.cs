/// <summary>
/// Road selects the road tool; every other building is placed by footprint.
/// </summary>
public enum BuildingCategory
{
    Building,
    Road
}
