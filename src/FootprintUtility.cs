/*
 * Turns a building's footprint offsets into grid cells. RotateCell turns one offset about (0,0) in
 * 90-degree steps. GetRotatedOffsets and GetOccupiedCoords apply it to each footprint cell, and
 * GetOccupiedCoords also adds the placement origin. GetBounds and GetFootprintWorldCenter build on
 * those lists to get the extent of the offsets and the mean world position of the occupied cells.
 * IsValidFootprint rejects missing, empty or duplicated footprints.
 */
using System.Collections.Generic;
using UnityEngine;

public static class FootprintUtility
{
    public static GridCoord RotateCell(GridCoord cell, FootprintRotation rotation)
    {
        switch (rotation)
        {
            case FootprintRotation.Degrees0:
                return new GridCoord(cell.x, cell.z);

            // Example for 90 degrees: (2, 1) becomes (-1, 2). Applying the 90-degree step four
            // times returns the original cell, and the 270 case equals three steps.
            case FootprintRotation.Degrees90:
                return new GridCoord(-cell.z, cell.x);

            case FootprintRotation.Degrees180:
                return new GridCoord(-cell.x, -cell.z);

            case FootprintRotation.Degrees270:
                return new GridCoord(cell.z, -cell.x);

            // Unrecognised enum values fall back to no rotation.
            default:
                return new GridCoord(cell.x, cell.z);
        }
    }

    public static List<GridCoord> GetRotatedOffsets(
        BuildingData data,
        FootprintRotation rotation)
    {
        // data and its footprint list must be non-null. Capacity is preset because the output has
        // exactly one entry per footprint cell.
        List<GridCoord> result =
            new List<GridCoord>(data.footprint.Count);

        foreach (FootprintCellData cell in data.footprint)
        {
            GridCoord rotated =
                RotateCell(cell.ToGridCoord(), rotation);

            result.Add(rotated);
        }

        return result;
    }

    public static List<GridCoord> GetOccupiedCoords(
        BuildingData data,
        GridCoord origin,
        FootprintRotation rotation)
    {
        List<GridCoord> result =
            new List<GridCoord>(data.footprint.Count);

        foreach (FootprintCellData cell in data.footprint)
        {
            GridCoord rotated =
                RotateCell(cell.ToGridCoord(), rotation);

            // Example: offset (1, 0) at 90 degrees becomes (0, 1) before it is added to the
            // origin.
            result.Add(origin + rotated);
        }

        return result;
    }

    public static void GetBounds(
        BuildingData data,
        FootprintRotation rotation,
        out int minX,
        out int maxX,
        out int minZ,
        out int maxZ)
    {
        List<GridCoord> offsets =
            GetRotatedOffsets(data, rotation);

        // An empty footprint reports all four bounds as 0, since out parameters must be assigned
        // before returning.
        if (offsets.Count == 0)
        {
            minX = maxX = minZ = maxZ = 0;
            return;
        }

        // The bounds start at the first offset and widen. Rotated offsets can be negative, so
        // offsets (0,0) and (-1,2) give minX -1, maxX 0, minZ 0, maxZ 2.
        minX = offsets[0].x;
        maxX = offsets[0].x;
        minZ = offsets[0].z;
        maxZ = offsets[0].z;

        for (int i = 1; i < offsets.Count; i++)
        {
            GridCoord o = offsets[i];

            if (o.x < minX) minX = o.x;
            if (o.x > maxX) maxX = o.x;
            if (o.z < minZ) minZ = o.z;
            if (o.z > maxZ) maxZ = o.z;
        }
    }

    public static Vector3 GetFootprintWorldCenter(
        BuildingData data,
        GridCoord origin,
        FootprintRotation rotation,
        GridSystem gridSystem)
    {
        List<GridCoord> occupied =
            GetOccupiedCoords(data, origin, rotation);

        // With no cells, the origin's center is returned, which also avoids dividing by zero.
        if (occupied.Count == 0)
            return gridSystem.GridToWorldCenter(origin);

        Vector3 sum = Vector3.zero;

        foreach (GridCoord c in occupied)
            sum += gridSystem.GridToWorldCenter(c);

        // The result is the mean of the cell centers, so two cells centered at x 0 and x 2 give x
        // 1.
        return sum / occupied.Count;
    }

    public static bool IsValidFootprint(BuildingData data)
    {
        // Duplicates are checked only on unrotated offsets. Each rotation maps distinct cells to
        // distinct cells, so the rotated offsets stay distinct too.
        if (data == null || data.footprint == null || data.footprint.Count == 0)
            return false;

        HashSet<GridCoord> set = new HashSet<GridCoord>();

        foreach (FootprintCellData cell in data.footprint)
        {
            GridCoord c = cell.ToGridCoord();

            if (!set.Add(c))
            {
                Debug.LogWarning($"BuildingData '{data.buildingName}' has duplicate footprint cell: {c}");
                return false;
            }
        }

        return true;
    }
}
