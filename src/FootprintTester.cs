/*
 * Editor gizmo that previews a building footprint. It draws a cyan box on each cell that
 * FootprintUtility returns for the chosen data, origin and rotation, and a white sphere over the
 * origin cell.
 */
using UnityEngine;

public class FootprintTester : MonoBehaviour
{
    [SerializeField] private GridSystem gridSystem;
    [SerializeField] private BuildingData buildingData;
    [SerializeField] private GridCoord origin = new GridCoord(5, 5);
    [SerializeField] private FootprintRotation rotation;

    private void OnDrawGizmos()
    {
        if (gridSystem == null || buildingData == null)
            return;

        var cells = FootprintUtility.GetOccupiedCoords(buildingData, origin, rotation);

        Gizmos.color = Color.cyan;

        foreach (GridCoord c in cells)
        {
            Vector3 pos = gridSystem.GridToWorldCenter(c);
            // Boxes cover 80% of a cell's width so that gaps show between neighbouring cells.
            Vector3 size = new Vector3(
                gridSystem.CellSize * 0.8f,
                0.1f,
                gridSystem.CellSize * 0.8f
            );

            Gizmos.DrawCube(pos + Vector3.up * 0.1f, size);
        }

        Gizmos.color = Color.white;
        // The origin sphere is lifted higher than the boxes (0.2 versus 0.1) so it sits above
        // them.
        Gizmos.DrawSphere(gridSystem.GridToWorldCenter(origin) + Vector3.up * 0.2f, 0.15f);
    }
}
