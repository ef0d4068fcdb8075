using System;

/// <summary>
/// A cell position on the grid: x across, z forward. Keys HashSets and Dictionaries, so equality
/// and hashing compare both parts.
/// </summary>
[Serializable]
public struct GridCoord : IEquatable<GridCoord>
{
    public int x;
    public int z;

    public GridCoord(int x, int z)
    {
        this.x = x;
        this.z = z;
    }

    public static GridCoord operator +(GridCoord a, GridCoord b)
    {
        return new GridCoord(a.x + b.x, a.z + b.z);
    }

    public static bool operator ==(GridCoord a, GridCoord b)
    {
        return a.x == b.x && a.z == b.z;
    }

    public static bool operator !=(GridCoord a, GridCoord b)
    {
        return !(a == b);
    }

    public bool Equals(GridCoord other)
    {
        return this == other;
    }

    public override bool Equals(object obj)
    {
        return obj is GridCoord other && this == other;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(x, z);
    }

    public override string ToString()
    {
        return $"({x}, {z})";
    }
}
