/*
 * Owns a width-by-height array of GridCell objects on the horizontal XZ plane and maps between
 * world positions and integer cell coordinates. The cells array stays null until Awake runs
 * CreateGrid. Lookups go through IsInBounds, so out-of-range coordinates yield null, false or a
 * logged error. The placement checks for buildings and roads only read cell flags. OccupyCells,
 * FreeCells, SetRoad and SetResourceNode write those flags, so checking and writing are separate
 * calls made in that order by the caller.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridSystem : MonoBehaviour
{
    [Header("Grid Settings")]
    [SerializeField] private int width = 20;
    [SerializeField] private int height = 20;
    [SerializeField] private float cellSize = 1f;
    [SerializeField] private Vector3 originWorld = Vector3.zero;

    /// <summary>
    /// Indexed [x, z]: x runs over width and z over height.
    /// </summary>
    private GridCell[,] cells;

    public int Width => width;
    public int Height => height;
    public float CellSize => cellSize;
    public Vector3 OriginWorld => originWorld;

    private void Awake()
    {
        CreateGrid();
    }

    public void CreateGrid()
    {
        // Rebuilding replaces every cell, discarding occupants, roads and resource nodes. The size
        // comes from width and height at the moment of the call.
        cells = new GridCell[width, height];

        for (int x = 0; x < width; x++)
        {
            for (int z = 0; z < height; z++)
            {
                GridCoord coord = new GridCoord(x, z);
                cells[x, z] = new GridCell(coord);
            }
        }
    }

    public bool IsInBounds(GridCoord coord)
    {
        return coord.x >= 0 && coord.x < width && coord.z >= 0 && coord.z < height;
    }

    public GridCell GetCell(GridCoord coord)
    {
        if (!IsInBounds(coord))
        {
            return null;
        }

        return cells[coord.x, coord.z];
    }

    public bool TryGetCell(GridCoord coord, out GridCell cell)
    {
        if (IsInBounds(coord))
        {
            cell = cells[coord.x, coord.z];
            return true;
        }

        cell = null;
        return false;
    }

    /// <summary>
    /// Convert world position to grid coordinate.
    /// </summary>
    public GridCoord WorldToGrid(Vector3 worldPosition)
    {
        Vector3 local = worldPosition - originWorld;
        // Flooring maps each span of one cell size to a single index. With origin 0 and cell size
        // 2, x = 3.9 gives 1 and x = -0.1 gives -1, which IsInBounds rejects. The Y component is
        // ignored.
        int x = Mathf.FloorToInt(local.x / cellSize);
        int z = Mathf.FloorToInt(local.z / cellSize);
        return new GridCoord(x, z);
    }

    /// <summary>
    /// Get world position of the top-left (origin corner) of a grid cell.
    /// </summary>
    public Vector3 GridToWorld(GridCoord coord)
    {
        // For coord (2, 3) with cell size 2 this is the origin plus (4, 0, 6). Y stays at the
        // origin's height.
        return originWorld + new Vector3(coord.x * cellSize, 0f, coord.z * cellSize);
    }

    /// <summary>
    /// Get world position of the center of a grid cell.
    /// </summary>
    public Vector3 GridToWorldCenter(GridCoord coord)
    {
        // Adds half a cell on each axis: coord (1, 0) with cell size 2 gives the origin plus (3,
        // 0, 1).
        return originWorld + new Vector3(
            (coord.x + 0.5f) * cellSize,
            0f,
            (coord.z + 0.5f) * cellSize
        );
    }

    /// <summary>
    /// Returns true if cell exists and is free for building placement.
    /// </summary>
    public bool IsCellFreeForBuilding(GridCoord coord)
    {
        GridCell cell = GetCell(coord);
        return cell != null && cell.IsFreeForBuilding();
    }

    /// <summary>
    /// Check whether all provided cells are in bounds and free for building.
    /// </summary>
    public bool AreCellsFreeForBuilding(IEnumerable<GridCoord> coords)
    {
        // Stops at the first coordinate that fails, and an empty sequence counts as free.
        foreach (GridCoord coord in coords)
        {
            if (!IsInBounds(coord))
            {
                return false;
            }

            if (!IsCellFreeForBuilding(coord))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Mark all cells as occupied by the provided building.
    /// </summary>
    public void OccupyCells(IEnumerable<GridCoord> coords, BuildingInstance building)
    {
        // Freeness is not checked here: an existing occupant is overwritten. Out-of-range
        // coordinates are logged and skipped while the rest are still marked.
        foreach (GridCoord coord in coords)
        {
            GridCell cell = GetCell(coord);
            if (cell == null)
            {
                Debug.LogError($"Trying to occupy out-of-bounds cell {coord}");
                continue;
            }

            cell.SetOccupied(building);
        }
    }

    /// <summary>
    /// Free all of the provided cells.
    /// </summary>
    public void FreeCells(IEnumerable<GridCoord> coords)
    {
        foreach (GridCoord coord in coords)
        {
            GridCell cell = GetCell(coord);
            if (cell == null)
            {
                Debug.LogError($"Trying to free out-of-bounds cell {coord}");
                continue;
            }

            // Clears occupancy only; roads and resource nodes on these cells are kept.
            cell.ClearOccupied();
        }
    }

    public bool HasRoad(GridCoord coord)
    {
        GridCell cell = GetCell(coord);
        return cell != null && cell.HasRoad;
    }

    public void SetRoad(GridCoord coord, bool hasRoad)
    {
        GridCell cell = GetCell(coord);

        if (cell == null)
        {
            Debug.LogError($"Trying to set road on out-of-bounds cell {coord}");
            return;
        }

        cell.SetRoad(hasRoad);
    }

    /// <summary>
    /// Returns orthogonal neighbors of a cell, only if they are inside grid bounds.
    /// Order: right, left, up, down.
    /// </summary>
    public List<GridCoord> GetOrthogonalNeighbors(GridCoord coord)
    {
        List<GridCoord> result = new List<GridCoord>(4);

        GridCoord[] directions =
        {
            new GridCoord(1, 0),
            new GridCoord(-1, 0),
            new GridCoord(0, 1),
            new GridCoord(0, -1)
        };

        foreach (GridCoord direction in directions)
        {
            // Relies on GridCoord's + operator. For the corner (0, 0) only the right and up
            // neighbours stay in bounds, giving two results.
            GridCoord neighbor = coord + direction;

            if (IsInBounds(neighbor))
            {
                result.Add(neighbor);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns all grid coordinates.
    /// </summary>
    public List<GridCoord> GetAllCoords()
    {
        // Order is x-major: (0,0), (0,1) up to (0, height-1), then (1,0).
        List<GridCoord> result = new List<GridCoord>(width * height);

        for (int x = 0; x < width; x++)
        {
            for (int z = 0; z < height; z++)
            {
                result.Add(new GridCoord(x, z));
            }
        }

        return result;
    }

    public bool IsCellFreeForRoad(GridCoord coord)
    {
        GridCell cell = GetCell(coord);
        return cell != null && !cell.IsOccupied && !cell.HasRoad;
    }

    public bool AreCellsFreeForRoad(IEnumerable<GridCoord> coords)
    {
        // A duplicate coordinate is checked only once. The first out-of-range or blocked
        // coordinate returns false, and an empty sequence returns true.
        HashSet<GridCoord> checkedCoords = new HashSet<GridCoord>();

        foreach (GridCoord coord in coords)
        {
            if (!checkedCoords.Add(coord))
            {
                continue;
            }

            if (!IsInBounds(coord))
            {
                return false;
            }

            if (!IsCellFreeForRoad(coord))
            {
                return false;
            }
        }

        return true;
    }

    public bool HasResourceNode(GridCoord coord)
    {
        GridCell cell = GetCell(coord);
        return cell != null && cell.HasResourceNode;
    }

    public ResourceNodeInstance GetResourceNode(GridCoord coord)
    {
        GridCell cell = GetCell(coord);
        if (cell == null)
        {
            return null;
        }

        return cell.ResourceNode;
    }

    public void SetResourceNode(GridCoord coord, ResourceNodeInstance node)
    {
        GridCell cell = GetCell(coord);

        if (cell == null)
        {
            Debug.LogError($"Trying to set resource node out of bounds: {coord}");
            return;
        }

        cell.SetResourceNode(node);
    }

    public void SetResourceNodeCells(IEnumerable<GridCoord> coords, ResourceNodeInstance node)
    {
        // Out-of-range coordinates are logged by SetResourceNode and skipped. The same node
        // instance is stored on each listed cell, so a node spanning several cells is shared.
        foreach (GridCoord coord in coords)
        {
            SetResourceNode(coord, node);
        }
    }

    public bool HasAdjacentResourceNode(GridCoord coord, ResourceNodeType type)
    {
        // Only the up-to-four orthogonal neighbours are tested, never the cell itself or its
        // diagonals. A neighbour matches only when its node's NodeType equals the requested type.
        List<GridCoord> neighbors = GetOrthogonalNeighbors(coord);

        foreach (GridCoord neighbor in neighbors)
        {
            ResourceNodeInstance node = GetResourceNode(neighbor);
            if (node == null)
            {
                continue;
            }

            if (node.NodeType == type)
            {
                return true;
            }
        }

        return false;
    }

    public bool AnyCellAdjacentToResourceNode(IEnumerable<GridCoord> coords, ResourceNodeType type)
    {
        // Returns true as soon as any one coordinate qualifies; an empty sequence gives false.
        foreach (GridCoord coord in coords)
        {
            if (HasAdjacentResourceNode(coord, type))
            {
                return true;
            }
        }

        return false;
    }

    public BuildingInstance GetOccupyingBuilding(GridCoord coord)
    {
        GridCell cell = GetCell(coord);
        if (cell == null)
        {
            return null;
        }

        return cell.OccupyingBuilding;
    }

    public bool IsRoadCell(GridCoord coord)
    {
        GridCell cell = GetCell(coord);
        return cell != null && cell.HasRoad;
    }

    public void ClearRoad(GridCoord coord)
    {
        GridCell cell = GetCell(coord);

        if (cell == null)
        {
            Debug.LogError($"Trying to clear road on out-of-bounds cell {coord}");
            return;
        }

        // Has the same effect as SetRoad(coord, false), with its own error message.
        cell.SetRoad(false);
    }
}
