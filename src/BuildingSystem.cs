/*
 * Handles player construction on the grid: choosing buildings, placing them, drawing roads,
 * demolishing, and repairing. It also decides which buildings are operational based on their road
 * connection. Each frame, Update reads hotkeys, then sends control to exactly one of four
 * handlers: demolition mode, repair mode, road drafting, or building placement. Each handler
 * refreshes its preview before acting on a click. Every change that could affect connectivity ends
 * in RebuildConnectivity. That method floods the road network outward from road-network-source
 * buildings, pushes operational and status flags onto every placed building, and asks the
 * population system to refresh housing. placedBuildings and placedRoads mirror what this class has
 * put on the grid, and destroyed entries in placedBuildings are pruned lazily wherever the list is
 * walked.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingSystem : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private GameObject buildingStatusViewPrefab;
    [SerializeField] private GridSystem gridSystem;
    [SerializeField] private MouseGridRaycaster mouseRaycaster;
    [SerializeField] private BuildingGhost buildingGhost;
    [SerializeField] private RoadPreviewRenderer roadPreviewRenderer;
    [SerializeField] private DemolitionPreviewRenderer demolitionPreview;
    [SerializeField] private EconomySystem economy;
    [SerializeField] private ProductionSystem productionSystem;
    [SerializeField] private PopulationSystem populationSystem;
    [SerializeField] private DisconnectedDecaySystem disconnectedDecaySystem;

    [Header("Selected Building")]
    [SerializeField] private BuildingData selectedBuildingData;

    [Header("Placement Settings")]
    [SerializeField] private FootprintRotation currentRotation = FootprintRotation.Degrees0;

    [Header("Available Buildings")]
    [SerializeField] private List<BuildingData> availableBuildings = new List<BuildingData>();

    [Header("Demolition")]
    [SerializeField] private KeyCode demolitionKey = KeyCode.X;
    /// <summary>
    /// Fraction of a building's base cost returned on demolition; 0.5 gives back half of each
    /// resource amount.
    /// </summary>
    [SerializeField] private float refundPercent = 0.5f;

    [Header("Repair")]
    [SerializeField] private KeyCode repairKey = KeyCode.T;
    /// <summary>
    /// Fraction of base cost charged to repair; each resource amount is floored separately by
    /// GetRepairCost.
    /// </summary>
    [SerializeField] private float repairCostPercent = 0.5f;

    /// <summary>
    /// Every BuildingInstance placed by this system, in placement order. Entries whose GameObject
    /// has been destroyed compare equal to null under Unity's object semantics and are removed when
    /// the list is walked backwards.
    /// </summary>
    private readonly List<BuildingInstance> placedBuildings = new List<BuildingInstance>();
    /// <summary>
    /// Road objects keyed by the cell they sit on, so demolition can find and destroy the visual
    /// for one cell.
    /// </summary>
    private readonly Dictionary<GridCoord, RoadInstance> placedRoads = new Dictionary<GridCoord, RoadInstance>();
    /// <summary>
    /// Road cells reachable from a completed, non-destroyed road-network-source building. Rebuilt
    /// from scratch by RebuildConnectivity and read by IsBuildingOperational.
    /// </summary>
    private readonly HashSet<GridCoord> connectedRoadCoords = new HashSet<GridCoord>();

    private bool isRepairMode;
    /// <summary>
    /// True once the first click of a road drag has set roadAnchorCoord; later clicks commit
    /// straight segments from that anchor.
    /// </summary>
    private bool isRoadDraftActive;
    private GridCoord roadAnchorCoord;

    // Multi-segment road draft
    private readonly List<GridCoord> committedRoadCoords = new List<GridCoord>();

    private bool isDemolitionMode;
    /// <summary>
    /// Scales building and road placement costs only; refunds and repairs use the unscaled base
    /// cost.
    /// </summary>
    private float buildingCostMultiplier = 1f;

    /// <summary>
    /// Starts with every preview hidden and runs one connectivity pass, so buildings already in the
    /// scene get correct status flags before the first frame.
    /// </summary>
    private void Start()
    {
        buildingGhost?.HideGhost();
        roadPreviewRenderer?.Hide();
        demolitionPreview?.Hide();

        if (selectedBuildingData != null)
        {
            LogSelectedBuilding();
        }

        RebuildConnectivity();
    }

    private bool isRoadConstructionBlocked = false;

    /// <summary>
    /// Blocking only affects road path evaluation, which then always reports Blocked. An active
    /// road tool is dropped at once so the player is not left with a tool that can never build.
    /// </summary>
    public void SetRoadConstructionBlocked(bool blocked)
    {
        isRoadConstructionBlocked = blocked;
        if (blocked && selectedBuildingData != null && selectedBuildingData.category == BuildingCategory.Road)
        {
            ClearSelection();
        }
        Debug.Log($"Road construction blocked: {blocked}");
    }

    private bool ignoreRoadRequirement = false;

    /// <summary>
    /// Connectivity is rebuilt immediately, so every building's operational flag and status change
    /// in the same call rather than waiting for the next placement.
    /// </summary>
    public void SetIgnoreRoadRequirement(bool ignore)
    {
        ignoreRoadRequirement = ignore;
        RebuildConnectivity();
        Debug.Log($"Ignore road requirement: {ignore}");
    }

    public void SetBuildingCostMultiplier(float multiplier)
    {
        // Negative multipliers are clamped to 0, which makes everything free rather than producing
        // negative costs.
        buildingCostMultiplier = Mathf.Max(0f, multiplier);
        Debug.Log($"Building cost multiplier set to: {buildingCostMultiplier}");
    }

    /// <summary>
    /// Returns the selected building's cost scaled by the multiplier through the economy. Without
    /// an economy the raw list is returned as-is, which is harmless because every affordability
    /// check is skipped when economy is null.
    /// </summary>
    private List<ResourceAmount> GetCurrentBuildingCost()
    {
        if (selectedBuildingData == null)
            return new List<ResourceAmount>();

        if (economy == null)
            return selectedBuildingData.cost;

        return economy.MultiplyCost(selectedBuildingData.cost, buildingCostMultiplier);
    }

    /// <summary>
    /// Charges per distinct cell, so a path that revisits a cell pays for it once. Example: base 2
    /// of a resource, 5 unique cells, multiplier 1.5 gives ceil(2 * 5 * 1.5) = 15. Rounding up
    /// happens once on the total rather than per cell.
    /// </summary>
    private List<ResourceAmount> GetRoadPathCost(IEnumerable<GridCoord> path)
    {
        List<ResourceAmount> totalCost = new List<ResourceAmount>();

        if (selectedBuildingData == null)
            return totalCost;

        int uniqueCount = GetUniqueCount(path);

        foreach (ResourceAmount baseCost in selectedBuildingData.cost)
        {
            totalCost.Add(new ResourceAmount
            {
                type = baseCost.type,
                amount = Mathf.CeilToInt(baseCost.amount * uniqueCount * buildingCostMultiplier)
            });
        }

        return totalCost;
    }

    private void Update()
    {
        // Every mode needs both the grid and the mouse ray, so nothing runs, not even hotkeys,
        // until they are assigned.
        if (gridSystem == null || mouseRaycaster == null)
            return;

        // Hotkeys and cancel are read before the mode branches, so a key pressed this frame
        // already decides which branch runs below.
        HandleModeHotkeys();

        HandleCancelInput();

        HandleBuildingSelectionHotkeys();

        // Demolition wins over repair and over any selection. Placement visuals and any half-drawn
        // road are cleared every frame while it is active.
        if (isDemolitionMode)
        {
            buildingGhost?.HideGhost();
            roadPreviewRenderer?.Hide();
            ClearRoadDraftInternal();
            UpdateDemolitionPreview();
            HandleDemolitionInput();
            return;
        }

        if (isRepairMode)
        {
            buildingGhost?.HideGhost();
            roadPreviewRenderer?.Hide();
            ClearRoadDraftInternal();
            UpdateRepairPreview();
            HandleRepairInput();
            return;
        }

        // The demolition preview object is shared with repair mode, so it is hidden only once
        // neither mode is active.
        demolitionPreview?.Hide();

        if (selectedBuildingData == null)
        {
            buildingGhost?.HideGhost();
            roadPreviewRenderer?.Hide();
            return;
        }

        // Roads take their own input path (anchor clicks and Space/Return to finish), so building
        // rotation and single-click placement below never apply to them.
        if (IsRoadToolSelected())
        {
            buildingGhost?.HideGhost();
            UpdateRoadPreview();
            HandleRoadPlacementInput();
            return;
        }

        roadPreviewRenderer?.Hide();
        // Leaving the road tool for another building drops any unfinished road draft.
        ClearRoadDraftInternal();

        UpdateGhost();

        if (Input.GetKeyDown(KeyCode.R))
        {
            RotateCurrentBuilding();
        }

        if (Input.GetMouseButtonDown(0))
        {
            TryPlaceCurrentBuilding();
        }
    }

    private void HandleModeHotkeys()
    {
        // Both keys are checked independently; pressing both in one frame toggles both, and each
        // toggle turns the other mode off only when it is switching itself on.
        if (Input.GetKeyDown(demolitionKey))
        {
            ToggleDemolitionMode();
        }

        if (Input.GetKeyDown(repairKey))
        {
            ToggleRepairMode();
        }
    }

    /// <summary>
    /// Switching demolition either on or off also clears the building selection and rotation, so
    /// after leaving demolition the player has no tool selected.
    /// </summary>
    private void ToggleDemolitionMode()
    {
        isDemolitionMode = !isDemolitionMode;

        if (isDemolitionMode)
        {
            isRepairMode = false;
        }

        // Demolition mode overrides active building selection
        selectedBuildingData = null;
        currentRotation = FootprintRotation.Degrees0;

        buildingGhost?.HideGhost();
        roadPreviewRenderer?.Hide();
        demolitionPreview?.Hide();
        ClearRoadDraftInternal();

        Debug.Log(isDemolitionMode ? "Demolition mode enabled." : "Demolition mode disabled.");
    }

    private void HandleCancelInput()
    {
        // Escape and right-click step back one level at a time: first out of demolition, then out
        // of repair, and only then clearing the selected building.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
        {
            if (isDemolitionMode)
            {
                isDemolitionMode = false;
                demolitionPreview?.Hide();
                Debug.Log("Demolition mode disabled.");
                return;
            }

            if (isRepairMode)
            {
                isRepairMode = false;
                demolitionPreview?.Hide();
                Debug.Log("Repair mode disabled.");
                return;
            }

            ClearSelection();
        }
    }

    private bool IsRoadToolSelected()
    {
        return selectedBuildingData != null && selectedBuildingData.category == BuildingCategory.Road;
    }

    private void HandleBuildingSelectionHotkeys()
    {
        // Only the first nine entries get number keys; GetAlphaKeyForIndex returns null at index
        // 9, which stops the loop.
        for (int i = 0; i < availableBuildings.Count; i++)
        {
            KeyCode? alphaKey = GetAlphaKeyForIndex(i);
            if (alphaKey == null)
                break;

            if (Input.GetKeyDown(alphaKey.Value))
            {
                // Picking a building by number key always exits demolition and repair mode first.
                isDemolitionMode = false;
                isRepairMode = false;
                demolitionPreview?.Hide();
                SelectBuildingByIndex(i);
            }
        }
    }

    private void SelectBuildingByIndex(int index)
    {
        if (index < 0 || index >= availableBuildings.Count)
            return;

        BuildingData building = availableBuildings[index];

        if (building == null)
        {
            Debug.LogWarning($"Building at index {index} is null.");
            return;
        }

        SelectBuilding(building, index);
    }

    public void SelectBuildingByIndexFromUI(int index)
    {
        isDemolitionMode = false;
        isRepairMode = false;

        buildingGhost?.HideGhost();
        roadPreviewRenderer?.Hide();
        demolitionPreview?.Hide();

        SelectBuildingByIndex(index);
    }

    /// <summary>
    /// Selecting the building that is already selected acts as a toggle and clears the selection.
    /// Any other selection discards the road draft and resets rotation to 0 degrees.
    /// </summary>
    private void SelectBuilding(BuildingData buildingData, int index)
    {
        if (buildingData == null)
            return;

        if (selectedBuildingData == buildingData)
        {
            ClearSelection();
            return;
        }

        ClearRoadDraftInternal();
        selectedBuildingData = buildingData;
        currentRotation = FootprintRotation.Degrees0;

        Debug.Log($"Selected building [{index + 1}]: {selectedBuildingData.buildingName}");
    }

    private void ClearSelection()
    {
        selectedBuildingData = null;
        currentRotation = FootprintRotation.Degrees0;

        buildingGhost?.HideGhost();
        roadPreviewRenderer?.Hide();
        demolitionPreview?.Hide();

        ClearRoadDraftInternal();

        Debug.Log("Building selection cleared.");
    }

    private void LogSelectedBuilding()
    {
        if (selectedBuildingData == null)
        {
            Debug.Log("No building selected.");
            return;
        }

        // The logged index is one-based so it matches the number key that selects the building.
        int index = availableBuildings.IndexOf(selectedBuildingData);

        if (index >= 0)
        {
            Debug.Log($"Selected building [{index + 1}]: {selectedBuildingData.buildingName}");
        }
        else
        {
            Debug.Log($"Selected building: {selectedBuildingData.buildingName}");
        }
    }

    /// <summary>
    /// The highlight flag is true when something can be demolished. A building highlights its whole
    /// footprint, a road highlights its single cell, and an empty in-bounds cell is shown with the
    /// flag false.
    /// </summary>
    private void UpdateDemolitionPreview()
    {
        if (demolitionPreview == null)
            return;

        if (!mouseRaycaster.TryGetMouseWorldPosition(out Vector3 worldPoint))
        {
            demolitionPreview.Hide();
            return;
        }

        GridCoord hoveredCoord = gridSystem.WorldToGrid(worldPoint);

        if (!gridSystem.IsInBounds(hoveredCoord))
        {
            demolitionPreview.Hide();
            return;
        }

        BuildingInstance buildingUnderMouse = gridSystem.GetOccupyingBuilding(hoveredCoord);

        // The footprint list is copied before being handed to the preview, so the preview never
        // holds the building's own collection.
        if (buildingUnderMouse != null)
        {
            demolitionPreview.Show(
                new List<GridCoord>(buildingUnderMouse.OccupiedCoords),
                true
            );
            return;
        }

        if (gridSystem.IsRoadCell(hoveredCoord))
        {
            demolitionPreview.Show(
                new List<GridCoord> { hoveredCoord },
                true
            );
            return;
        }

        demolitionPreview.Show(
            new List<GridCoord> { hoveredCoord },
            false
        );
    }

    /// <summary>
    /// Bounds are not checked here; TryDemolishAt rejects cells outside the grid.
    /// </summary>
    private void HandleDemolitionInput()
    {
        if (!mouseRaycaster.TryGetMouseWorldPosition(out Vector3 worldPoint))
            return;

        GridCoord hoveredCoord = gridSystem.WorldToGrid(worldPoint);

        if (Input.GetMouseButtonDown(0))
        {
            TryDemolishAt(hoveredCoord);
        }
    }

    /// <summary>
    /// A building takes priority over a road on the same cell; a cell holding neither only logs.
    /// </summary>
    private void TryDemolishAt(GridCoord coord)
    {
        if (!gridSystem.IsInBounds(coord))
        {
            Debug.Log("Cannot demolish outside grid.");
            return;
        }

        BuildingInstance building = gridSystem.GetOccupyingBuilding(coord);
        if (building != null)
        {
            DemolishBuilding(building);
            return;
        }

        if (gridSystem.IsRoadCell(coord))
        {
            DemolishRoad(coord);
            return;
        }

        Debug.Log($"Nothing to demolish at {coord}.");
    }

    /// <summary>
    /// Tear-down order matters. Cells are freed and the instance is removed from placedBuildings
    /// and from the production, population and decay systems before Destroy. Unity destroys the
    /// GameObject only at the end of the frame, so RebuildConnectivity at the end must already see
    /// the building gone from placedBuildings.
    /// </summary>
    private void DemolishBuilding(BuildingInstance building)
    {
        if (building == null || building.Data == null)
            return;

        BuildingData data = building.Data;

        List<GridCoord> occupiedCoords = new List<GridCoord>(building.OccupiedCoords);
        gridSystem.FreeCells(occupiedCoords);

        placedBuildings.Remove(building);

        if (productionSystem != null)
            productionSystem.UnregisterBuilding(building);

        if (populationSystem != null)
            populationSystem.UnregisterBuilding(building);

        if (disconnectedDecaySystem != null)
            disconnectedDecaySystem.UnregisterBuilding(building);

        if (economy != null)
        {
            // The refund uses the unmultiplied base cost, whatever multiplier was active when the
            // building was placed.
            economy.RefundPercent(data.cost, refundPercent);
        }

        Destroy(building.gameObject);

        demolitionPreview?.Hide();
        RebuildConnectivity();

        Debug.Log($"Demolished building '{data.buildingName}'.");
    }

    /// <summary>
    /// Clears the grid flag first, then destroys and forgets the RoadInstance if one is recorded. A
    /// road cell with no tracked instance is still cleared and refunded.
    /// </summary>
    private void DemolishRoad(GridCoord coord)
    {
        if (!gridSystem.IsRoadCell(coord))
            return;

        gridSystem.ClearRoad(coord);

        if (placedRoads.TryGetValue(coord, out RoadInstance roadInstance))
        {
            if (roadInstance != null)
                Destroy(roadInstance.gameObject);

            placedRoads.Remove(coord);
        }

        // Road refunds are priced from the first Road-category entry in availableBuildings. If
        // none is listed, the road is removed with no refund.
        BuildingData roadData = FindRoadData();

        if (economy != null && roadData != null)
        {
            economy.RefundPercent(roadData.cost, refundPercent);
        }

        demolitionPreview?.Hide();
        RebuildConnectivity();

        Debug.Log($"Demolished road at {coord}.");
    }

    private BuildingData FindRoadData()
    {
        foreach (BuildingData data in availableBuildings)
        {
            if (data != null && data.category == BuildingCategory.Road)
                return data;
        }

        return null;
    }

    /// <summary>
    /// Returns null when the ray misses, the cell is off-grid, or the cell has no building; both
    /// repair methods rely on that single null check.
    /// </summary>
    private BuildingInstance GetBuildingUnderMouse()
    {
        if (!mouseRaycaster.TryGetMouseWorldPosition(out Vector3 worldPoint))
            return null;

        GridCoord hoveredCoord = gridSystem.WorldToGrid(worldPoint);

        if (!gridSystem.IsInBounds(hoveredCoord))
            return null;

        return gridSystem.GetOccupyingBuilding(hoveredCoord);
    }

    /// <summary>
    /// Reuses the demolition preview. The flag shows whether the hovered building can be repaired
    /// right now, including affordability. An empty in-bounds cell is shown as not repairable, and
    /// anything off-grid hides the preview.
    /// </summary>
    private void UpdateRepairPreview()
    {
        if (demolitionPreview == null)
            return;

        BuildingInstance building = GetBuildingUnderMouse();

        if (building != null)
        {
            bool canRepair = CanRepairBuilding(building);
            demolitionPreview.Show(
                new List<GridCoord>(building.OccupiedCoords),
                canRepair
            );
            return;
        }

        if (mouseRaycaster.TryGetMouseWorldPosition(out Vector3 worldPoint))
        {
            GridCoord hoveredCoord = gridSystem.WorldToGrid(worldPoint);
            if (gridSystem.IsInBounds(hoveredCoord))
            {
                demolitionPreview.Show(
                    new List<GridCoord> { hoveredCoord },
                    false
                );
                return;
            }
        }

        demolitionPreview.Hide();
    }

    private void HandleRepairInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            BuildingInstance building = GetBuildingUnderMouse();
            if (building == null)
            {
                Debug.Log("No building under mouse to repair.");
                return;
            }

            TryRepairBuilding(building);
        }
    }

    /// <summary>
    /// Runs the same checks as TryRepairBuilding but only tests affordability, so the preview never
    /// spends resources. With no economy assigned, any damaged building that is not destroyed
    /// counts as repairable.
    /// </summary>
    private bool CanRepairBuilding(BuildingInstance building)
    {
        if (building == null || building.Data == null)
            return false;

        if (!building.IsDamaged)
            return false;

        if (building.IsDestroyed)
            return false;

        List<ResourceAmount> repairCost = GetRepairCost(building);
        if (economy != null && !economy.CanAfford(repairCost))
            return false;

        return true;
    }

    private void TryRepairBuilding(BuildingInstance building)
    {
        if (building == null || building.Data == null)
            return;

        // Only a damaged, not destroyed building qualifies. The checks run before spending, so a
        // refused repair costs nothing.
        if (!building.IsDamaged)
        {
            Debug.Log("Building is not damaged.");
            return;
        }

        if (building.IsDestroyed)
        {
            Debug.Log("Destroyed building cannot be repaired in v1.");
            return;
        }

        List<ResourceAmount> repairCost = GetRepairCost(building);

        // TrySpend both checks and deducts. Past this point the resources are gone, and the repair
        // and connectivity refresh always follow.
        if (economy != null && !economy.TrySpend(repairCost))
        {
            Debug.Log("Not enough resources to repair.");
            return;
        }

        building.Repair();
        // Routed through NotifyBuildingStateChanged so connectivity and status are rebuilt now
        // that the building can be operational again.
        NotifyBuildingStateChanged(building);

        Debug.Log($"Repaired building: {building.Data.buildingName}");
    }

    /// <summary>
    /// Each resource is floored separately and zero amounts are dropped. Example: base costs of 5
    /// and 1 at 0.5 give floor(2.5) = 2 and floor(0.5) = 0, so the repair costs only 2 of the first
    /// resource.
    /// </summary>
    private List<ResourceAmount> GetRepairCost(BuildingInstance building)
    {
        List<ResourceAmount> result = new List<ResourceAmount>();

        if (building == null || building.Data == null || building.Data.cost == null)
            return result;

        foreach (ResourceAmount baseCost in building.Data.cost)
        {
            int repairAmount = Mathf.FloorToInt(baseCost.amount * repairCostPercent);

            if (repairAmount > 0)
            {
                result.Add(new ResourceAmount
                {
                    type = baseCost.type,
                    amount = repairAmount
                });
            }
        }

        return result;
    }

    /// <summary>
    /// Returns a new list, so callers may mutate it freely. Because the scan runs backwards, the
    /// result is in reverse placement order. Destroyed entries are pruned from placedBuildings
    /// along the way.
    /// </summary>
    public List<BuildingInstance> GetPlacedBuildingsSnapshot()
    {
        List<BuildingInstance> result = new List<BuildingInstance>();

        for (int i = placedBuildings.Count - 1; i >= 0; i--)
        {
            BuildingInstance building = placedBuildings[i];
            if (building == null)
            {
                placedBuildings.RemoveAt(i);
                continue;
            }

            result.Add(building);
        }

        return result;
    }

    public bool TryDestroyRandomRoad()
    {
        if (placedRoads.Count == 0)
        {
            Debug.Log("No roads to destroy.");
            return false;
        }

        List<GridCoord> validCoords = new List<GridCoord>();

        // Only keys that are still in bounds and still marked as road on the grid are candidates,
        // so a key whose grid cell no longer holds road is never picked.
        foreach (GridCoord coord in placedRoads.Keys)
        {
            if (!gridSystem.IsInBounds(coord))
                continue;

            if (!gridSystem.IsRoadCell(coord))
                continue;

            validCoords.Add(coord);
        }

        if (validCoords.Count == 0)
        {
            Debug.Log("No valid roads to destroy.");
            return false;
        }

        // Random.Range with int arguments excludes the upper bound, so any index from 0 to Count -
        // 1 can be chosen.
        GridCoord chosen = validCoords[Random.Range(0, validCoords.Count)];
        DestroyRoadWithoutRefund(chosen);

        Debug.Log($"Decree destroyed random road at {chosen}");
        return true;
    }

    /// <summary>
    /// Candidates are finished, undamaged, not destroyed buildings. Unique buildings and
    /// road-network sources are left out unless the matching flag allows them. Damaging a
    /// road-network source can cut power to everything it feeds, because RebuildConnectivity runs
    /// right after.
    /// </summary>
    public bool TryDamageRandomBuilding(bool includeUniqueBuildings, bool includeRoadNetworkSources)
    {
        List<BuildingInstance> candidates = new List<BuildingInstance>();

        foreach (BuildingInstance building in GetPlacedBuildingsSnapshot())
        {
            if (building == null)
                continue;

            if (building.Data == null)
                continue;

            if (!building.IsConstructionComplete)
                continue;

            if (building.IsDamaged)
                continue;

            if (building.IsDestroyed)
                continue;

            if (building.Data.isUnique && !includeUniqueBuildings)
                continue;

            if (building.Data.isRoadNetworkSource && !includeRoadNetworkSources)
                continue;

            candidates.Add(building);
        }

        if (candidates.Count == 0)
        {
            Debug.Log("No valid building candidates for random damage.");
            return false;
        }

        BuildingInstance chosen = candidates[Random.Range(0, candidates.Count)];
        chosen.SetDamaged();
        NotifyBuildingStateChanged(chosen);

        Debug.Log($"Decree damaged random building: {chosen.Data.buildingName}");
        return true;
    }

    /// <summary>
    /// Same removal steps as DemolishRoad but with no refund and no preview update.
    /// </summary>
    private void DestroyRoadWithoutRefund(GridCoord coord)
    {
        if (!gridSystem.IsRoadCell(coord))
            return;

        gridSystem.ClearRoad(coord);

        if (placedRoads.TryGetValue(coord, out RoadInstance roadInstance))
        {
            if (roadInstance != null)
                Destroy(roadInstance.gameObject);

            placedRoads.Remove(coord);
        }

        RebuildConnectivity();
    }

    /// <summary>
    /// The status view is parented to the building and its local transform is reset, so it follows
    /// the building and is destroyed with it.
    /// </summary>
    private void AttachStatusView(BuildingInstance buildingInstance)
    {
        if (buildingInstance == null || buildingStatusViewPrefab == null)
            return;

        GameObject statusViewObj = Instantiate(buildingStatusViewPrefab, buildingInstance.transform);
        statusViewObj.transform.localPosition = Vector3.zero;
        statusViewObj.transform.localRotation = Quaternion.identity;
        statusViewObj.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// The ghost is positioned even when the cell is out of bounds or blocked. The validity state
    /// only changes how it is shown, through SetState.
    /// </summary>
    private void UpdateGhost()
    {
        if (buildingGhost == null)
            return;

        if (!mouseRaycaster.TryGetMouseWorldPosition(out Vector3 worldPoint))
        {
            buildingGhost.HideGhost();
            return;
        }

        buildingGhost.ShowGhost();

        GridCoord hoveredCoord = gridSystem.WorldToGrid(worldPoint);
        buildingGhost.SetPreview(selectedBuildingData, currentRotation, hoveredCoord);

        PlacementValidityState state = EvaluatePlacementState(hoveredCoord);
        buildingGhost.SetState(state);
    }

    /// <summary>
    /// Checks run in a fixed order and the first failure is reported: an existing unique building,
    /// then occupied or invalid cells, then a missing adjacent resource node, then cost. A blocked
    /// spot that is also unaffordable therefore shows Blocked, not NoMoney.
    /// </summary>
    private PlacementValidityState EvaluatePlacementState(GridCoord origin)
    {
        if (selectedBuildingData == null)
            return PlacementValidityState.Blocked;

        if (selectedBuildingData.isUnique && UniqueBuildingAlreadyExists(selectedBuildingData))
            return PlacementValidityState.UniqueAlreadyExists;

        List<GridCoord> occupiedCoords = FootprintUtility.GetOccupiedCoords(
            selectedBuildingData,
            origin,
            currentRotation
        );

        if (!gridSystem.AreCellsFreeForBuilding(occupiedCoords))
            return PlacementValidityState.Blocked;

        if (selectedBuildingData.requiresAdjacentResourceNode)
        {
            if (!gridSystem.AnyCellAdjacentToResourceNode(
                    occupiedCoords,
                    selectedBuildingData.requiredResourceNodeType))
            {
                return PlacementValidityState.MissingResourceNode;
            }
        }

        List<ResourceAmount> actualCost = GetCurrentBuildingCost();
        if (economy != null && !economy.CanAfford(actualCost))
            return PlacementValidityState.NoMoney;

        return PlacementValidityState.Valid;
    }

    /// <summary>
    /// Matches by BuildingData reference, so any placed copy counts, including one still under
    /// construction or damaged.
    /// </summary>
    private bool UniqueBuildingAlreadyExists(BuildingData buildingData)
    {
        if (buildingData == null || !buildingData.isUnique)
            return false;

        for (int i = placedBuildings.Count - 1; i >= 0; i--)
        {
            if (placedBuildings[i] == null)
            {
                placedBuildings.RemoveAt(i);
                continue;
            }

            if (placedBuildings[i].Data == buildingData)
                return true;
        }

        return false;
    }

    public void NotifyBuildingConstructionCompleted(BuildingInstance building)
    {
        if (building == null)
            return;

        RebuildConnectivity();
        Debug.Log($"Construction completed: {building.Data.buildingName}");
    }

    /// <summary>
    /// Called after repairs and random damage. Connectivity has to be rebuilt because damaged and
    /// destroyed buildings do not seed the road network and are never operational.
    /// </summary>
    public void NotifyBuildingStateChanged(BuildingInstance building)
    {
        if (building == null)
            return;

        RebuildConnectivity();

        if (building.Data != null)
        {
            Debug.Log($"Building state changed: {building.Data.buildingName}");
        }
    }

    /// <summary>
    /// Cycles through four rotations with modulo 4, for example the last one wraps back to 0.
    /// Buildings that cannot rotate keep their current rotation.
    /// </summary>
    private void RotateCurrentBuilding()
    {
        if (selectedBuildingData == null)
            return;

        if (!selectedBuildingData.canRotate)
            return;

        int next = ((int)currentRotation + 1) % 4;
        currentRotation = (FootprintRotation)next;

        Debug.Log($"Rotation changed to: {currentRotation}");
    }

    /// <summary>
    /// Validity is evaluated again at click time rather than trusting the ghost's last state.
    /// Resources are spent before anything is instantiated, so a failed spend leaves the world
    /// untouched.
    /// </summary>
    private void TryPlaceCurrentBuilding()
    {
        if (selectedBuildingData == null)
            return;

        if (!mouseRaycaster.TryGetMouseWorldPosition(out Vector3 worldPoint))
            return;

        GridCoord hoveredCoord = gridSystem.WorldToGrid(worldPoint);

        PlacementValidityState state = EvaluatePlacementState(hoveredCoord);

        if (state != PlacementValidityState.Valid)
        {
            Debug.Log($"Cannot place building. State = {state}");
            return;
        }

        List<ResourceAmount> actualCost = GetCurrentBuildingCost();

        if (economy != null && !economy.TrySpend(actualCost))
        {
            Debug.Log("Not enough resources.");
            return;
        }

        List<GridCoord> occupiedCoords = FootprintUtility.GetOccupiedCoords(
            selectedBuildingData,
            hoveredCoord,
            currentRotation
        );

        Vector3 footprintCenterWorld = FootprintUtility.GetFootprintWorldCenter(
            selectedBuildingData,
            hoveredCoord,
            currentRotation,
            gridSystem
        );

        // Yaw is the rotation index times 90 degrees; index 2 gives 180. The same index drives the
        // footprint cells computed above.
        Quaternion finalRotation = Quaternion.Euler(0f, (int)currentRotation * 90f, 0f);

        GameObject placed = Instantiate(
            selectedBuildingData.prefab,
            footprintCenterWorld,
            finalRotation
        );

        // Prefabs without a BuildingInstance get one added, so every placed object can be tracked
        // and registered.
        BuildingInstance buildingInstance = placed.GetComponent<BuildingInstance>();
        if (buildingInstance == null)
        {
            buildingInstance = placed.AddComponent<BuildingInstance>();
        }

        buildingInstance.Initialize(
            selectedBuildingData,
            hoveredCoord,
            currentRotation,
            occupiedCoords
        );

        AttachStatusView(buildingInstance);

        // The grid, the list and the dependent systems are all updated before construction begins.
        // The connectivity pass that follows then sees the new building and marks it
        // UnderConstruction.
        gridSystem.OccupyCells(occupiedCoords, buildingInstance);
        placedBuildings.Add(buildingInstance);

        if (productionSystem != null)
            productionSystem.RegisterBuilding(buildingInstance);

        if (populationSystem != null)
            populationSystem.RegisterBuilding(buildingInstance);

        if (disconnectedDecaySystem != null)
            disconnectedDecaySystem.RegisterBuilding(buildingInstance);

        buildingInstance.BeginConstruction(this);

        RebuildConnectivity();

        Debug.Log(
            $"Placed building '{selectedBuildingData.buildingName}' at origin {hoveredCoord}."
        );
    }

    /// <summary>
    /// The first left click only sets the anchor. Each later click commits the straight segment
    /// from the anchor toward the mouse, as long as it covers more than the anchor cell, and moves
    /// the anchor to its end. Space or Return builds the committed cells plus the live segment.
    /// </summary>
    private void HandleRoadPlacementInput()
    {
        if (!mouseRaycaster.TryGetMouseWorldPosition(out Vector3 worldPoint))
            return;

        GridCoord hoveredCoord = gridSystem.WorldToGrid(worldPoint);

        if (Input.GetMouseButtonDown(0))
        {
            if (!isRoadDraftActive)
            {
                StartRoadDraft(hoveredCoord);
                return;
            }
            else
            {
                List<GridCoord> segment = BuildDominantStraightSegment(roadAnchorCoord, hoveredCoord);

                if (segment.Count > 1)
                {
                    CommitRoadSegment(segment);
                }
            }
        }

        if (isRoadDraftActive)
        {
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
            {
                TryFinalizeRoadDraft(hoveredCoord);
            }
        }
    }

    public int AvailableBuildingCount
    {
        get { return availableBuildings.Count; }
    }

    public BuildingData GetAvailableBuilding(int index)
    {
        if (index < 0 || index >= availableBuildings.Count)
            return null;

        return availableBuildings[index];
    }

    /// <summary>
    /// The anchor is accepted without a bounds check; an off-grid start only fails later, in
    /// CanPlaceRoadPath.
    /// </summary>
    private void StartRoadDraft(GridCoord startCoord)
    {
        isRoadDraftActive = true;
        roadAnchorCoord = startCoord;
        committedRoadCoords.Clear();

        Debug.Log($"Started road draft at {startCoord}");
    }

    private void CommitRoadSegment(List<GridCoord> segment)
    {
        AppendPathWithoutDuplicates(committedRoadCoords, segment);
        // The segment's last cell becomes the new anchor, so the next segment starts where this
        // one ended and the path stays continuous.
        roadAnchorCoord = segment[segment.Count - 1];

        Debug.Log($"Committed road segment. New anchor: {roadAnchorCoord}");
    }

    /// <summary>
    /// Builds exactly the path the preview shows for the current mouse cell, so the segment under
    /// the cursor is included even if it was never clicked.
    /// </summary>
    private void TryFinalizeRoadDraft(GridCoord hoveredCoord)
    {
        if (selectedBuildingData == null || !IsRoadToolSelected())
            return;

        List<GridCoord> fullPath = GetCurrentRoadPreviewPath(hoveredCoord);

        if (fullPath.Count == 0)
            return;

        PlacementValidityState state = EvaluateRoadPathState(fullPath);

        if (state != PlacementValidityState.Valid)
        {
            Debug.Log($"Cannot build road. State = {state}");
            return;
        }

        List<ResourceAmount> totalCost = GetRoadPathCost(fullPath);

        if (economy != null && !economy.TrySpend(totalCost))
        {
            Debug.Log("Not enough resources for road.");
            return;
        }

        // The draft is cleared only after a successful build; a failed validation or spend keeps
        // the draft so the player can adjust it.
        PlaceRoadPath(fullPath);

        ClearRoadDraftInternal();
        roadPreviewRenderer?.Hide();

        Debug.Log($"Built road with {GetUniqueCount(fullPath)} cells.");
    }

    private void UpdateRoadPreview()
    {
        if (roadPreviewRenderer == null)
            return;

        if (!mouseRaycaster.TryGetMouseWorldPosition(out Vector3 worldPoint))
        {
            roadPreviewRenderer.Hide();
            return;
        }

        GridCoord hoveredCoord = gridSystem.WorldToGrid(worldPoint);
        List<GridCoord> previewPath = GetCurrentRoadPreviewPath(hoveredCoord);

        PlacementValidityState result = EvaluateRoadPathState(previewPath);
        roadPreviewRenderer.ShowPreview(previewPath, result);
    }

    /// <summary>
    /// With no draft, the preview is just the hovered cell. This is the one-cell indicator shown
    /// before the first click.
    /// </summary>
    private List<GridCoord> GetCurrentRoadPreviewPath(GridCoord hoveredCoord)
    {
        List<GridCoord> path = new List<GridCoord>();

        if (!isRoadDraftActive)
        {
            path.Add(hoveredCoord);
            return path;
        }

        AppendPathWithoutDuplicates(path, committedRoadCoords);

        List<GridCoord> currentSegment = BuildDominantStraightSegment(roadAnchorCoord, hoveredCoord);
        AppendPathWithoutDuplicates(path, currentSegment);

        return path;
    }

    /// <summary>
    /// Road construction being blocked overrides everything else. Cell validity is checked before
    /// cost, so an invalid path reports Blocked even when it is also unaffordable.
    /// </summary>
    private PlacementValidityState EvaluateRoadPathState(List<GridCoord> path)
    {
        if (isRoadConstructionBlocked)
            return PlacementValidityState.Blocked;

        if (path == null || path.Count == 0)
            return PlacementValidityState.Blocked;

        if (!CanPlaceRoadPath(path))
            return PlacementValidityState.Blocked;

        List<ResourceAmount> totalCost = GetRoadPathCost(path);

        if (economy != null && !economy.CanAfford(totalCost))
            return PlacementValidityState.NoMoney;

        return PlacementValidityState.Valid;
    }

    /// <summary>
    /// Repeated cells are checked once. Any out-of-bounds or non-free cell rejects the whole path,
    /// and an empty path also returns false.
    /// </summary>
    private bool CanPlaceRoadPath(IEnumerable<GridCoord> path)
    {
        HashSet<GridCoord> uniqueCoords = new HashSet<GridCoord>();

        foreach (GridCoord coord in path)
        {
            if (!uniqueCoords.Add(coord))
                continue;

            if (!gridSystem.IsInBounds(coord))
                return false;

            if (!gridSystem.IsCellFreeForRoad(coord))
                return false;
        }

        return uniqueCoords.Count > 0;
    }

    private int GetUniqueCount(IEnumerable<GridCoord> path)
    {
        HashSet<GridCoord> uniqueCoords = new HashSet<GridCoord>();

        foreach (GridCoord coord in path)
        {
            uniqueCoords.Add(coord);
        }

        return uniqueCoords.Count;
    }

    /// <summary>
    /// Each distinct cell gets a grid road flag and a fresh instance of the selected prefab, so
    /// this must run while the road tool is still selected. Connectivity is rebuilt once after the
    /// whole path rather than per cell.
    /// </summary>
    private void PlaceRoadPath(IEnumerable<GridCoord> path)
    {
        HashSet<GridCoord> placedCoords = new HashSet<GridCoord>();

        foreach (GridCoord coord in path)
        {
            if (!placedCoords.Add(coord))
                continue;

            gridSystem.SetRoad(coord, true);

            Vector3 worldPos = gridSystem.GridToWorldCenter(coord);
            GameObject placed = Instantiate(
                selectedBuildingData.prefab,
                worldPos,
                Quaternion.identity
            );

            RoadInstance roadInstance = placed.GetComponent<RoadInstance>();
            if (roadInstance == null)
            {
                roadInstance = placed.AddComponent<RoadInstance>();
            }

            roadInstance.Initialize(coord);
            placedRoads[coord] = roadInstance;
        }

        RebuildConnectivity();
    }

    /// <summary>
    /// Snaps to whichever axis moved further, breaking ties toward x. Example: anchor (2,3) with
    /// the mouse at (6,5) gives dx 4 and dz 2, so the segment runs (2,3) to (6,3) and covers 5
    /// cells.
    /// </summary>
    private List<GridCoord> BuildDominantStraightSegment(GridCoord start, GridCoord hovered)
    {
        int deltaX = hovered.x - start.x;
        int deltaZ = hovered.z - start.z;

        GridCoord end;

        if (Mathf.Abs(deltaX) >= Mathf.Abs(deltaZ))
        {
            end = new GridCoord(hovered.x, start.z);
        }
        else
        {
            end = new GridCoord(start.x, hovered.z);
        }

        return BuildStraightLine(start, end);
    }

    /// <summary>
    /// Both ends are inclusive and the step follows the direction. start == end takes the first
    /// branch and yields a single cell. Ends that share no axis yield only the start cell.
    /// </summary>
    private List<GridCoord> BuildStraightLine(GridCoord start, GridCoord end)
    {
        List<GridCoord> result = new List<GridCoord>();

        if (start.x == end.x)
        {
            int step = end.z >= start.z ? 1 : -1;
            // Comparing against end + step rather than using < or > lets one loop handle both
            // ascending and descending runs.
            for (int z = start.z; z != end.z + step; z += step)
            {
                result.Add(new GridCoord(start.x, z));
            }
        }
        else if (start.z == end.z)
        {
            int step = end.x >= start.x ? 1 : -1;
            for (int x = start.x; x != end.x + step; x += step)
            {
                result.Add(new GridCoord(x, start.z));
            }
        }
        else
        {
            result.Add(start);
        }

        return result;
    }

    /// <summary>
    /// Only skips a coordinate equal to the last one already in the list. This removes the shared
    /// anchor cell where consecutive segments meet, but a path that crosses itself keeps the
    /// repeated cell. Cost and placement deduplicate those with HashSets.
    /// </summary>
    private void AppendPathWithoutDuplicates(List<GridCoord> target, IEnumerable<GridCoord> path)
    {
        foreach (GridCoord coord in path)
        {
            if (target.Count == 0 || target[target.Count - 1] != coord)
            {
                target.Add(coord);
            }
        }
    }

    private void ClearRoadDraftInternal()
    {
        isRoadDraftActive = false;
        committedRoadCoords.Clear();
    }

    /// <summary>
    /// Breadth-first flood over road cells. It is seeded by roads orthogonally next to any
    /// completed, non-destroyed road-network source; a damaged source still seeds the network.
    /// Buildings are then updated from the resulting set.
    /// </summary>
    private void RebuildConnectivity()
    {
        connectedRoadCoords.Clear();

        Queue<GridCoord> queue = new Queue<GridCoord>();

        for (int i = placedBuildings.Count - 1; i >= 0; i--)
        {
            BuildingInstance building = placedBuildings[i];
            if (building == null)
            {
                placedBuildings.RemoveAt(i);
                continue;
            }

            if (building.Data == null || !building.Data.isRoadNetworkSource || !building.IsConstructionComplete || building.IsDestroyed)
                continue;

            foreach (GridCoord occupied in building.OccupiedCoords)
            {
                List<GridCoord> neighbors = gridSystem.GetOrthogonalNeighbors(occupied);

                foreach (GridCoord neighbor in neighbors)
                {
                    if (!gridSystem.HasRoad(neighbor))
                        continue;

                    // HashSet.Add returning false means the cell was already reached, which keeps
                    // each cell enqueued at most once.
                    if (connectedRoadCoords.Add(neighbor))
                    {
                        queue.Enqueue(neighbor);
                    }
                }
            }
        }

        while (queue.Count > 0)
        {
            GridCoord current = queue.Dequeue();
            List<GridCoord> neighbors = gridSystem.GetOrthogonalNeighbors(current);

            foreach (GridCoord neighbor in neighbors)
            {
                if (!gridSystem.HasRoad(neighbor))
                    continue;

                if (connectedRoadCoords.Add(neighbor))
                {
                    queue.Enqueue(neighbor);
                }
            }
        }

        // Status precedence: under construction, then destroyed, then damaged, then no road, and
        // otherwise operational. On this first pass only NoRoadConnection and UnderConstruction
        // are reset to None.
        for (int i = placedBuildings.Count - 1; i >= 0; i--)
        {
            BuildingInstance building = placedBuildings[i];
            if (building == null)
            {
                placedBuildings.RemoveAt(i);
                continue;
            }

            bool isOperational = IsBuildingOperational(building);
            building.SetOperational(isOperational);

            if (!building.IsConstructionComplete)
            {
                building.SetStatus(BuildingStatusReason.UnderConstruction);
            }
            else if (building.IsDestroyed)
            {
                building.SetStatus(BuildingStatusReason.Destroyed);
            }
            else if (building.IsDamaged)
            {
                building.SetStatus(BuildingStatusReason.Damaged);
            }
            else if (!isOperational)
            {
                building.SetStatus(BuildingStatusReason.NoRoadConnection);
            }
            else if (
                building.StatusReason == BuildingStatusReason.NoRoadConnection ||
                building.StatusReason == BuildingStatusReason.UnderConstruction)
            {
                building.SetStatus(BuildingStatusReason.None);
            }
        }

        // Housing is refreshed between the two status passes and again after the second.
        if (populationSystem != null)
        {
            populationSystem.RefreshHousing();
        }

        // Second pass applies the same precedence. It also resets a Damaged or Destroyed status to
        // None once the building is operational again, for example right after a repair.
        for (int i = placedBuildings.Count - 1; i >= 0; i--)
        {
            BuildingInstance building = placedBuildings[i];
            if (building == null)
            {
                placedBuildings.RemoveAt(i);
                continue;
            }

            bool isOperational = IsBuildingOperational(building);
            building.SetOperational(isOperational);

            if (!building.IsConstructionComplete)
            {
                building.SetStatus(BuildingStatusReason.UnderConstruction);
            }
            else if (building.IsDestroyed)
            {
                building.SetStatus(BuildingStatusReason.Destroyed);
            }
            else if (building.IsDamaged)
            {
                building.SetStatus(BuildingStatusReason.Damaged);
            }
            else if (!isOperational)
            {
                building.SetStatus(BuildingStatusReason.NoRoadConnection);
            }
            else if (
                building.StatusReason == BuildingStatusReason.NoRoadConnection ||
                building.StatusReason == BuildingStatusReason.UnderConstruction ||
                building.StatusReason == BuildingStatusReason.Damaged ||
                building.StatusReason == BuildingStatusReason.Destroyed)
            {
                building.SetStatus(BuildingStatusReason.None);
            }
        }

        if (populationSystem != null)
        {
            populationSystem.RefreshHousing();
        }
    }

    /// <summary>
    /// Entering repair mode drops demolition, the selection and any road draft. Leaving it only
    /// hides the shared preview.
    /// </summary>
    private void ToggleRepairMode()
    {
        isRepairMode = !isRepairMode;

        if (isRepairMode)
        {
            isDemolitionMode = false;
            selectedBuildingData = null;
            currentRotation = FootprintRotation.Degrees0;

            buildingGhost?.HideGhost();
            roadPreviewRenderer?.Hide();
            demolitionPreview?.Hide();
            ClearRoadDraftInternal();

            Debug.Log("Repair mode enabled.");
        }
        else
        {
            demolitionPreview?.Hide();
            Debug.Log("Repair mode disabled.");
        }
    }

    /// <summary>
    /// Unfinished, damaged or destroyed buildings are never operational. Network sources always
    /// are, as is any building once the road requirement is ignored or its data does not require a
    /// road. Otherwise one footprint cell must touch a connected road orthogonally, so a diagonal
    /// road does not count.
    /// </summary>
    private bool IsBuildingOperational(BuildingInstance building)
    {
        if (building == null || building.Data == null)
            return false;

        if (!building.IsConstructionComplete)
            return false;

        if (building.IsDamaged || building.IsDestroyed)
            return false;

        if (building.Data.isRoadNetworkSource)
            return true;

        if (ignoreRoadRequirement)
            return true;

        if (!building.Data.requiresRoad)
            return true;

        foreach (GridCoord occupied in building.OccupiedCoords)
        {
            List<GridCoord> neighbors = gridSystem.GetOrthogonalNeighbors(occupied);

            foreach (GridCoord neighbor in neighbors)
            {
                if (connectedRoadCoords.Contains(neighbor))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Maps list indices 0 to 8 onto number keys 1 to 9; any other index has no key.
    /// </summary>
    private KeyCode? GetAlphaKeyForIndex(int index)
    {
        switch (index)
        {
            case 0: return KeyCode.Alpha1;
            case 1: return KeyCode.Alpha2;
            case 2: return KeyCode.Alpha3;
            case 3: return KeyCode.Alpha4;
            case 4: return KeyCode.Alpha5;
            case 5: return KeyCode.Alpha6;
            case 6: return KeyCode.Alpha7;
            case 7: return KeyCode.Alpha8;
            case 8: return KeyCode.Alpha9;
            default: return null;
        }
    }
}
