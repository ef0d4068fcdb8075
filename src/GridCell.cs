/*
 * Holds the state of one grid square: its coordinate plus three independent markers for a building
 * occupant, a road and a resource node. Each setter changes only its own marker, and
 * IsFreeForBuilding needs all three clear.
 */
using System;
using UnityEngine;

[Serializable]
public class GridCell
{
    public GridCoord Coord { get; private set; }

    public bool IsOccupied { get; private set; }
    public bool HasRoad { get; private set; }
    public bool HasResourceNode { get; private set; }
    public ResourceNodeInstance ResourceNode { get; private set; }
    public BuildingInstance OccupyingBuilding { get; private set; }

    public GridCell(GridCoord coord)
    {
        Coord = coord;
        IsOccupied = false;
        HasRoad = false;
        OccupyingBuilding = null;
    }

    public bool IsFreeForBuilding()
    {
        // The road check in GridSystem.IsCellFreeForRoad looks only at occupancy and road, so a
        // road may sit on a resource node while a building may not.
        return !IsOccupied && !HasRoad && !HasResourceNode;
    }

    public void SetOccupied(BuildingInstance building)
    {
        IsOccupied = true;
        OccupyingBuilding = building;
    }

    public void ClearOccupied()
    {
        IsOccupied = false;
        OccupyingBuilding = null;
    }

    public void SetRoad(bool hasRoad)
    {
        HasRoad = hasRoad;
    }

    public void SetResourceNode(ResourceNodeInstance node)
    {
        HasResourceNode = true;
        ResourceNode = node;
    }

    public void ClearResourceNode()
    {
        HasResourceNode = false;
        ResourceNode = null;
    }
}
