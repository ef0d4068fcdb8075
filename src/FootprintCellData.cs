/*
 * Serializable x/z cell offset within a building footprint, convertible to a GridCoord.
 */
using System;

[Serializable]
public struct FootprintCellData
{
    public int x;
    public int z;

    public FootprintCellData(int x, int z)
    {
        this.x = x;
        this.z = z;
    }

    public GridCoord ToGridCoord()
    {
        return new GridCoord(x, z);
    }
}
