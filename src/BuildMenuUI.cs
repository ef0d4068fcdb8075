/*
 * Builds the build menu, on Start and on each call to Rebuild. It destroys every child under the
 * buttons parent, then spawns one selection button for each building the building system reports
 * as available, giving each button its index and data. If any of the three serialized references
 * is missing, it logs a warning and leaves the existing buttons as they are.
 */
using UnityEngine;

public class BuildMenuUI : MonoBehaviour
{
    [SerializeField] private BuildingSystem buildingSystem;
    [SerializeField] private Transform buttonsParent;
    [SerializeField] private BuildingSelectionButton buttonPrefab;

    private void Start()
    {
        Rebuild();
    }

    public void Rebuild()
    {
        if (buildingSystem == null)
        {
            Debug.LogWarning("BuildMenuUI: BuildingSystem is not assigned.");
            return;
        }

        if (buttonsParent == null)
        {
            Debug.LogWarning("BuildMenuUI: ButtonsParent is not assigned.");
            return;
        }

        if (buttonPrefab == null)
        {
            Debug.LogWarning("BuildMenuUI: ButtonPrefab is not assigned.");
            return;
        }

        // Destroy is deferred until the end of the frame, so old buttons still sit beside the new
        // ones until then.
        for (int i = buttonsParent.childCount - 1; i >= 0; i--)
        {
            Destroy(buttonsParent.GetChild(i).gameObject);
        }

        int count = buildingSystem.AvailableBuildingCount;

        for (int i = 0; i < count; i++)
        {
            BuildingData data = buildingSystem.GetAvailableBuilding(i);
            BuildingSelectionButton button = Instantiate(buttonPrefab, buttonsParent);
            button.Initialize(buildingSystem, i, data);
        }
    }
}
