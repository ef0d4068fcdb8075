/*
 * Records a placed resource node's type and the grid cells it covers; Initialize copies the given
 * list into its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceNodeInstance : MonoBehaviour
{
    public ResourceNodeType NodeType { get; private set; }

    public IReadOnlyList<GridCoord> OccupiedCoords => occupiedCoords;

    private List<GridCoord> occupiedCoords = new List<GridCoord>();

    public void Initialize(ResourceNodeType nodeType, List<GridCoord> coords)
    {
        NodeType = nodeType;
        occupiedCoords = new List<GridCoord>(coords);
    }
}
