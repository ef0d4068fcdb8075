/*
 * Places one resource node on Start. Each footprint cell, offset from origin, must be in bounds
 * and free for building; if any cell fails, a warning is logged and nothing is placed. Otherwise
 * the prefab is spawned at the average world centre of the cells. It gets a ResourceNodeInstance,
 * which is added if the prefab lacks one, and the grid marks those cells as belonging to the node.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceNodePlacer : MonoBehaviour
{
    [SerializeField] private GridSystem gridSystem;
    [SerializeField] private ResourceNodeType nodeType;
    [SerializeField] private GameObject prefab;

    /// <summary>
    /// By default the footprint is a single cell at the origin.
    /// </summary>
    [SerializeField]
    private List<FootprintCellData> footprint = new List<FootprintCellData>()
    {
        new FootprintCellData(0, 0)
    };

    [SerializeField] private GridCoord origin;

    private void Start()
    {
        Place();
    }

    private void Place()
    {
        if (gridSystem == null || prefab == null)
            return;

        // All cells are checked before anything is spawned, so a partly valid footprint is never
        // registered.
        List<GridCoord> coords = new List<GridCoord>();

        foreach (FootprintCellData cell in footprint)
        {
            GridCoord worldCoord = origin + cell.ToGridCoord();

            if (!gridSystem.IsInBounds(worldCoord))
            {
                Debug.LogWarning($"Resource node cell out of bounds: {worldCoord}");
                return;
            }

            if (!gridSystem.IsCellFreeForBuilding(worldCoord))
            {
                Debug.LogWarning($"Resource node cell is not free: {worldCoord}");
                return;
            }

            coords.Add(worldCoord);
        }

        Vector3 center = GetCenter(coords);

        GameObject instance = Instantiate(prefab, center, Quaternion.identity);

        ResourceNodeInstance node = instance.GetComponent<ResourceNodeInstance>();
        if (node == null)
        {
            node = instance.AddComponent<ResourceNodeInstance>();
        }

        node.Initialize(nodeType, coords);
        gridSystem.SetResourceNodeCells(coords, node);

        Debug.Log($"Placed resource node {nodeType} at {origin}");
    }

    /// <summary>
    /// An empty footprint gives zero cells, so the origin's centre is used.
    /// </summary>
    private Vector3 GetCenter(List<GridCoord> coords)
    {
        if (coords.Count == 0)
            return gridSystem.GridToWorldCenter(origin);

        Vector3 center = Vector3.zero;

        foreach (GridCoord coord in coords)
        {
            center += gridSystem.GridToWorldCenter(coord);
        }

        // Example: cell centres at (0,0,0) and (2,0,0) average to (1,0,0).
        return center / coords.Count;
    }
}
