/// <summary>
/// The five resources shown on the resource panel, people included.
/// </summary>
public enum ResourceType
{
    People,
    Food,
    Wood,
    Stone,
    Gold
}
