/*
 * Draws a pool of flat, semi-transparent cube markers over grid cells to preview a demolition. The
 * markers use one colour when the action is valid and another when it is not. Show grows the pool
 * on demand and places one marker at the centre of each coordinate, using GridSystem. Surplus
 * markers are hidden, and Hide deactivates all of them. Markers are parented to this object and
 * reused rather than destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class DemolitionPreviewRenderer : MonoBehaviour
{
    [SerializeField] private GridSystem gridSystem;

    [Header("Visuals")]
    [SerializeField] private float yOffset = 0.1f;
    [SerializeField] private float height = 0.2f;

    [Header("Colors")]
    [SerializeField] private Color validColor = new Color(1f, 0.8f, 0f);
    [SerializeField] private Color invalidColor = Color.red;

    /// <summary>
    /// The pool only grows: after a 12-cell preview, a later 3-cell preview reuses the first 3
    /// markers and deactivates the other 9.
    /// </summary>
    private readonly List<GameObject> markers = new List<GameObject>();

    public void Show(List<GridCoord> coords, bool isValid)
    {
        if (gridSystem == null || coords == null || coords.Count == 0)
        {
            Hide();
            return;
        }

        EnsureCount(coords.Count);

        Color color = isValid ? validColor : invalidColor;

        for (int i = 0; i < markers.Count; i++)
        {
            bool active = i < coords.Count;
            markers[i].SetActive(active);

            if (!active)
            {
                continue;
            }

            Vector3 worldPos = gridSystem.GridToWorldCenter(coords[i]);
            markers[i].transform.position = worldPos + Vector3.up * yOffset;
            // Each marker covers 90% of a cell on both horizontal axes, for example 0.9 units when
            // the cell size is 1, so a gap shows between neighbouring markers.
            markers[i].transform.localScale = new Vector3(
                gridSystem.CellSize * 0.9f,
                height,
                gridSystem.CellSize * 0.9f
            );

            Renderer renderer = markers[i].GetComponent<Renderer>();
            // Reading renderer.material gives each marker its own material instance, so the colour
            // set here does not spread to a shared material. Alpha is forced to 0.6 whatever the
            // configured colour's alpha.
            if (renderer != null && renderer.material.HasProperty("_Color"))
            {
                Color m = color;
                m.a = 0.6f;
                renderer.material.color = m;
            }
        }
    }

    public void Hide()
    {
        foreach (GameObject marker in markers)
        {
            if (marker != null)
            {
                marker.SetActive(false);
            }
        }
    }

    private void EnsureCount(int count)
    {
        while (markers.Count < count)
        {
            markers.Add(CreateMarker());
        }
    }

    private GameObject CreateMarker()
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = "DemolitionMarker";
        go.transform.SetParent(transform, false);

        // A primitive cube is created with a collider. It is removed so markers take no part in
        // physics queries, and Destroy takes effect at the end of the frame.
        Collider col = go.GetComponent<Collider>();
        if (col != null)
        {
            Destroy(col);
        }

        return go;
    }
}
