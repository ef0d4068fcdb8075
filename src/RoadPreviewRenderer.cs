/*
 * Draws a road placement preview as a pool of flat cube markers, one per grid cell, all tinted by
 * one placement state. Markers are created on demand and never destroyed. ShowPreview positions
 * and colours the first coords.Count markers and deactivates the rest, while Hide deactivates them
 * all. A missing grid or a null coordinate list hides the preview.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadPreviewRenderer : MonoBehaviour
{
    [SerializeField] private GridSystem gridSystem;
    [SerializeField] private float yOffset = 0.05f;
    [SerializeField] private float markerHeight = 0.1f;

    [Header("Preview Colors")]
    [SerializeField] private Color validColor = Color.green;
    [SerializeField] private Color blockedColor = Color.red;
    [SerializeField] private Color noMoneyColor = new Color(0.7f, 0f, 1f); // фиолетовый

private readonly List<GameObject> markers = new List<GameObject>();

    public void ShowPreview(IReadOnlyList<GridCoord> coords, PlacementValidityState state)
    {
        if (gridSystem == null || coords == null)
        {
            Hide();
            return;
        }

        // The pool grows to the largest preview ever requested and keeps that size afterwards.
        EnsureMarkerCount(coords.Count);

        Color color = GetColorForState(state);

        for (int i = 0; i < markers.Count; i++)
        {
            bool used = i < coords.Count;

            markers[i].SetActive(used);

            if (!used)
                continue;

            GridCoord coord = coords[i];

            Vector3 center = gridSystem.GridToWorldCenter(coord);
            markers[i].transform.position = center + Vector3.up * yOffset;

            // Markers cover 90% of a cell, so neighbouring markers leave a gap: a cell size of 2
            // gives markers 1.8 wide.
            markers[i].transform.localScale = new Vector3(
                gridSystem.CellSize * 0.9f,
                markerHeight,
                gridSystem.CellSize * 0.9f
            );

            Renderer rend = markers[i].GetComponent<Renderer>();
            // Reading material gives this marker its own material instance in Unity, so the tint
            // does not reach a shared material; alpha is always set to 0.65, whatever the
            // inspector colour's alpha.
            if (rend != null && rend.material.HasProperty("_Color"))
            {
                Color transparentColor = color;
                transparentColor.a = 0.65f;
                rend.material.color = transparentColor;
            }
        }
    }

    public void Hide()
    {
        for (int i = 0; i < markers.Count; i++)
        {
            if (markers[i] != null)
            {
                markers[i].SetActive(false);
            }
        }
    }

    private void EnsureMarkerCount(int count)
    {
        while (markers.Count < count)
        {
            markers.Add(CreateMarker());
        }
    }

    private GameObject CreateMarker()
    {
        GameObject marker = GameObject.CreatePrimitive(PrimitiveType.Cube);
        marker.name = "RoadPreviewMarker";
        marker.transform.SetParent(transform, false);

        // The collider is removed so preview markers take no part in physics or raycasts.
        Collider col = marker.GetComponent<Collider>();
        if (col != null)
            Destroy(col);

        return marker;
    }
    /// <summary>
    /// UniqueAlreadyExists and any unlisted state fall back to the blocked colour.
    /// </summary>
    private Color GetColorForState(PlacementValidityState state)
    {
        switch (state)
        {
            case PlacementValidityState.Valid:
                return validColor;

            case PlacementValidityState.Blocked:
                return blockedColor;

            case PlacementValidityState.NoMoney:
                return noMoneyColor;

            case PlacementValidityState.UniqueAlreadyExists:
                return blockedColor;

            default:
                return blockedColor;
        }
    }
}
