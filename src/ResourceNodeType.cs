/// <summary>
/// Kinds of resource deposit that the placers put on the grid.
/// </summary>
public enum ResourceNodeType
{
    Forest,
    Stone
}
