/*
 * Shows a translucent, tinted copy of a building while a placement is being chosen. SetPreview
 * builds the copy only when there is none or the building type changes; otherwise it just moves
 * and turns the existing copy to the footprint's world center. SetState recolors the copy from a
 * placement result. The copy has its colliders disabled and its rigidbodies made kinematic, so it
 * does not interact with the scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingGhost : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private GridSystem gridSystem;

    [Header("Ghost Colors")]
    [SerializeField] private Color validColor = Color.green;
    [SerializeField] private Color blockedColor = Color.red;
    [SerializeField] private Color noMoneyColor = new Color(0.7f, 0f, 1f);

    private GameObject currentGhostObject;
    private BuildingData currentBuildingData;

    private FootprintRotation currentRotation;
    private PlacementValidityState currentState;

    /// <summary>
    /// Renderers of the current copy, refilled on each rebuild and used by every recolor.
    /// </summary>
    private List<Renderer> cachedRenderers = new List<Renderer>();

    public void SetPreview(BuildingData buildingData, FootprintRotation rotation, GridCoord origin)
    {
        if (gridSystem == null || buildingData == null)
        {
            return;
        }

        // A change of rotation or origin alone reuses the existing copy.
        bool needsRecreate =
            currentGhostObject == null ||
            currentBuildingData != buildingData;

        currentBuildingData = buildingData;
        currentRotation = rotation;

        if (needsRecreate)
        {
            RecreateGhost();
        }

        if (currentGhostObject == null)
        {
            return;
        }

        Vector3 worldCenter = FootprintUtility.GetFootprintWorldCenter(
            currentBuildingData,
            origin,
            currentRotation,
            gridSystem);

        currentGhostObject.transform.position = worldCenter;
        // Each rotation step is a quarter turn about Y, so an enum value of 3 gives 270 degrees.
        currentGhostObject.transform.rotation = Quaternion.Euler(0f, (int)currentRotation * 90f, 0f);
    }

    public void SetState(PlacementValidityState state)
    {
        currentState = state;
        ApplyColorForState();
    }

    public void HideGhost()
    {
        if (currentGhostObject != null)
        {
            currentGhostObject.SetActive(false);
        }
    }

    public void ShowGhost()
    {
        if (currentGhostObject != null)
        {
            currentGhostObject.SetActive(true);
        }
    }

    private void RecreateGhost()
    {
        if (currentGhostObject != null)
        {
            Destroy(currentGhostObject);
        }

        // ghostPrefab is preferred, with the regular prefab as the fallback.
        GameObject sourcePrefab = currentBuildingData.ghostPrefab != null
            ? currentBuildingData.ghostPrefab
            : currentBuildingData.prefab;

        if (sourcePrefab == null)
        {
            Debug.LogWarning($"No prefab or ghost prefab assigned for building '{currentBuildingData.buildingName}'");
            return;
        }

        currentGhostObject = Instantiate(sourcePrefab);
        currentGhostObject.name = currentBuildingData.buildingName + "_Ghost";

        cachedRenderers.Clear();
        // Only active child renderers are collected, and the new copy is recolored at once from
        // the last state set.
        cachedRenderers.AddRange(currentGhostObject.GetComponentsInChildren<Renderer>());
        MakeGhostVisual(currentGhostObject);
        ApplyColorForState();
    }

    private void MakeGhostVisual(GameObject ghostObject)
    {
        // Disabled colliders keep the copy out of physics and raycasts, and kinematic bodies
        // without gravity keep it from falling or being pushed.
        Collider[] colliders = ghostObject.GetComponentsInChildren<Collider>();
        foreach (Collider col in colliders)
        {
            col.enabled = false;
        }

        Rigidbody[] rbs = ghostObject.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rb in rbs)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }
    }

    private void ApplyColorForState()
    {
        // Valid's color is also the fallback for any state not listed below. Uniqueness and
        // missing-resource failures share the blocked color.
        Color targetColor = validColor;

        switch (currentState)
        {
            case PlacementValidityState.Valid:
                targetColor = validColor;
                break;
            case PlacementValidityState.Blocked:
                targetColor = blockedColor;
                break;
            case PlacementValidityState.NoMoney:
                targetColor = noMoneyColor;
                break;
            case PlacementValidityState.UniqueAlreadyExists:
                targetColor = blockedColor;
                break;
            case PlacementValidityState.MissingResourceNode:
                targetColor = blockedColor;
                break;
        }

        foreach (Renderer r in cachedRenderers)
        {
            if (r == null)
            {
                continue;
            }

            // The materials property gives this renderer its own material instances, so tinting
            // does not change the prefab's shared materials. Materials without a _Color property
            // are left as they are.
            Material[] materials = r.materials;

            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i].HasProperty("_Color"))
                {
                    Color c = targetColor;
                    // Alpha is fixed at 0.6, whatever alpha the configured colors carry.
                    c.a = 0.6f;
                    materials[i].color = c;
                }
            }
        }
    }
}
