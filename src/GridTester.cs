using UnityEngine;

/// <summary>
/// Logs the clicked grid cell; the plane is fixed at world Y = 0 regardless of the grid origin.
/// </summary>
public class GridTester : MonoBehaviour
{
    [SerializeField] private GridSystem gridSystem;
    [SerializeField] private Camera cam;

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);

            // For now we assume the clicked point is on the same Y as our grid plane.
            // We create an imaginary horizontal plane at Y = 0 and intersect the ray with it.
            Plane plane = new Plane(Vector3.up, Vector3.zero);

            // Raycast returns false when the ray runs parallel to or away from the plane, and
            // nothing is logged.
            if (plane.Raycast(ray, out float distance))
            {
                Vector3 hitPoint = ray.GetPoint(distance);

                // Coordinates outside the grid are still logged; only the center lookup is limited
                // to in-bounds cells.
                GridCoord coord = gridSystem.WorldToGrid(hitPoint);
                Debug.Log($"World: {hitPoint} -> Grid: {coord}");

                if (gridSystem.IsInBounds(coord))
                {
                    Debug.Log($"Cell center: {gridSystem.GridToWorldCenter(coord)}");
                }
            }
        }
    }
}
