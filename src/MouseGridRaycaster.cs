using UnityEngine;

/// <summary>
/// Uses an analytic plane instead of physics colliders, so the hit ignores any scene geometry.
/// </summary>
public class MouseGridRaycaster : MonoBehaviour
{
    [SerializeField] private Camera targetCamera;
    [SerializeField] private float groundY = 0f;

    /// <summary>
    /// Returns true if the mouse ray intersects the horizontal plane at groundY,
    /// and provides the world-space hit position.
    /// </summary>
    public bool TryGetMouseWorldPosition(out Vector3 worldPosition)
    {
        if (targetCamera == null)
        {
            worldPosition = Vector3.zero;
            return false;
        }

        Ray ray = targetCamera.ScreenPointToRay(Input.mousePosition);
        Plane plane = new Plane(Vector3.up, new Vector3(0f, groundY, 0f));

        // Fails when the camera looks parallel to or away from the ground plane.
        if (plane.Raycast(ray, out float distance))
        {
            worldPosition = ray.GetPoint(distance);
            return true;
        }

        worldPosition = Vector3.zero;
        return false;
    }
}
