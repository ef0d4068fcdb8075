/*
 * A single build-menu entry. Initialize stores the building system and an index, and labels the
 * button with the one-based index and the building name. A click then asks the system to select
 * that index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuildingSelectionButton : MonoBehaviour
{
    [SerializeField] private TMP_Text labelText;
    [SerializeField] private Button button;

    private BuildingSystem buildingSystem;
    private int buildingIndex;

    private void Awake()
    {
        if (button == null)
            button = GetComponent<Button>();
    }

    public void Initialize(BuildingSystem system, int index, BuildingData data)
    {
        buildingSystem = system;
        buildingIndex = index;

        if (labelText != null)
        {
            // When there is no data, the entry still gets a placeholder label and a working click.
            string name = data != null ? data.buildingName : "???";
            labelText.text = $"{index + 1}. {name}";
        }

        if (button != null)
        {
            // Listeners are cleared first, so a button initialized again selects only once per
            // click.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnClicked);
        }
    }

    private void OnClicked()
    {
        if (buildingSystem != null)
        {
            buildingSystem.SelectBuildingByIndexFromUI(buildingIndex);
        }
    }
}
