/*
 * Floating text label that shows a building's status above it and turns to face the main camera.
 * While enabled it listens to the building's OnStatusChanged event and maps each status to a fixed
 * text and color. The label can optionally be hidden for None and Working.
 */
using TMPro;
using UnityEngine;

public class BuildingStatusView : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private BuildingInstance buildingInstance;
    [SerializeField] private TMP_Text statusText;
    [SerializeField] private Transform followTarget;

    [Header("Settings")]
    [SerializeField] private Vector3 worldOffset = new Vector3(0f, 2.2f, 0f);
    [SerializeField] private bool hideWhenWorking = true;
    [SerializeField] private bool hideWhenNone = true;

    private Camera mainCamera;

    private void Awake()
    {
        mainCamera = Camera.main;

        if (buildingInstance == null)
        {
            // Falls back to the nearest BuildingInstance on this object or a parent; the follow
            // target then defaults to that building's transform.
            buildingInstance = GetComponentInParent<BuildingInstance>();
        }

        if (followTarget == null && buildingInstance != null)
        {
            followTarget = buildingInstance.transform;
        }
    }

    private void OnEnable()
    {
        if (buildingInstance != null)
        {
            // Each subscription here is paired with a removal in OnDisable. The immediate Refresh
            // shows the current status without waiting for a change.
            buildingInstance.OnStatusChanged += HandleStatusChanged;
            Refresh(buildingInstance.StatusReason);
        }
    }

    private void OnDisable()
    {
        if (buildingInstance != null)
        {
            buildingInstance.OnStatusChanged -= HandleStatusChanged;
        }
    }

    private void LateUpdate()
    {
        if (statusText == null || followTarget == null)
        {
            return;
        }

        // Running in LateUpdate lets the label follow the target after the target has moved this
        // frame.
        transform.position = followTarget.position + worldOffset;

        if (mainCamera == null)
        {
            // The camera is re-fetched while null, for example when no camera was tagged main at
            // Awake.
            mainCamera = Camera.main;
        }

        if (mainCamera != null)
        {
            // Forward points from the camera to the label, so the text faces the view.
            transform.rotation = Quaternion.LookRotation(transform.position - mainCamera.transform.position);
        }
    }

    private void HandleStatusChanged(BuildingStatusReason reason)
    {
        Refresh(reason);
    }

    private void Refresh(BuildingStatusReason reason)
    {
        if (statusText == null)
        {
            return;
        }

        string label = GetLabel(reason);
        Color color = GetColor(reason);

        // With both flags set, None and Working deactivate the text object. The old text and color
        // stay unchanged until a status that is shown arrives.
        bool shouldHide =
            (hideWhenNone && reason == BuildingStatusReason.None) ||
            (hideWhenWorking && reason == BuildingStatusReason.Working);

        statusText.gameObject.SetActive(!shouldHide);

        if (shouldHide)
        {
            return;
        }

        statusText.text = label;
        statusText.color = color;
    }

    private string GetLabel(BuildingStatusReason reason)
    {
        switch (reason)
        {
            case BuildingStatusReason.Working: return "РАБОТАЕТ";
            case BuildingStatusReason.UnderConstruction: return "СТРОИТСЯ";
            case BuildingStatusReason.NoRoadConnection: return "НЕТ ДОРОГИ";
            case BuildingStatusReason.NoWorkers: return "НЕТ РАБОЧИХ";
            case BuildingStatusReason.NoInputResources: return "НЕТ РЕСУРСОВ";
            case BuildingStatusReason.Damaged: return "ПОВРЕЖДЕНО";
            case BuildingStatusReason.Destroyed: return "УНИЧТОЖЕНО";
            // Reasons not listed, such as None, get an empty label.
            default: return "";
        }
    }

    private Color GetColor(BuildingStatusReason reason)
    {
        switch (reason)
        {
            case BuildingStatusReason.UnderConstruction: return new Color(1f, 0.85f, 0.25f);
            case BuildingStatusReason.NoRoadConnection: return new Color(1f, 0.25f, 0.25f);
            case BuildingStatusReason.NoWorkers: return new Color(1f, 0.55f, 0.1f);
            case BuildingStatusReason.NoInputResources: return new Color(0.8f, 0.45f, 1f);
            case BuildingStatusReason.Damaged: return new Color(1f, 0.45f, 0.1f);
            case BuildingStatusReason.Destroyed: return new Color(0.4f, 0.4f, 0.4f);
            case BuildingStatusReason.Working: return new Color(0.3f, 1f, 0.3f);
            // Reasons not listed, such as None, get white.
            default: return Color.white;
        }
    }
}
