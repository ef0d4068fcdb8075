/*
 * Runs the economy on a fixed timer. Every tickInterval seconds it walks the registered buildings
 * in descending productionPriority. For each building that can run, it deducts inputs and credits
 * outputs through EconomySystem. Each tick is bracketed by PopulationSystem.BeginWorkforceTick and
 * EndWorkforceTick, with TryStaffBuilding called per building in between, so higher-priority
 * buildings are staffed first. A building that cannot run receives a status naming the first
 * blocking reason, and per-resource multipliers scale its output.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProductionSystem : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private EconomySystem economy;
    [SerializeField] private PopulationSystem populationSystem;

    [Header("Tick")]
    [SerializeField] private float tickInterval = 1f;

    private readonly Dictionary<ResourceType, float> productionMultipliers = new Dictionary<ResourceType, float>();
    /// <summary>
    /// Duplicates are refused on registration, and null entries are pruned when a tick builds its
    /// sorted copy.
    /// </summary>
    private readonly List<BuildingInstance> buildings = new List<BuildingInstance>();
    private float timer;

    public void RegisterBuilding(BuildingInstance building)
    {
        if (building == null)
        {
            return;
        }

        if (!buildings.Contains(building))
        {
            buildings.Add(building);
        }
    }

    public void UnregisterBuilding(BuildingInstance building)
    {
        if (building == null)
        {
            return;
        }

        buildings.Remove(building);
    }

    private void Update()
    {
        // The timer starts at 0, so the first tick runs on the first frame and then once per
        // interval. A long frame still triggers only one tick, and time past zero is not carried
        // over.
        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            timer = tickInterval;
            Tick();
        }
    }

    private void Tick()
    {
        if (economy == null)
        {
            return;
        }

        if (populationSystem != null)
        {
            populationSystem.BeginWorkforceTick();
        }

        List<BuildingInstance> sortedBuildings = GetSortedBuildings();
        foreach (BuildingInstance building in sortedBuildings)
        {
            if (building == null)
            {
                continue;
            }

            BuildingData data = building.Data;
            if (data == null)
            {
                continue;
            }

            // Buildings with neither produces nor consumes entries are skipped without any status
            // change.
            if (!HasAnyProduction(data))
            {
                continue;
            }

            // The checks run in a fixed order, and the first failure sets the status:
            // construction, destruction, damage, operational, workers, then inputs. A damaged
            // building still under construction therefore reports UnderConstruction.
            if (!building.IsConstructionComplete)
            {
                building.SetStatus(BuildingStatusReason.UnderConstruction);
                continue;
            }

            if (building.IsDestroyed)
            {
                building.SetStatus(BuildingStatusReason.Destroyed);
                continue;
            }

            if (building.IsDamaged)
            {
                building.SetStatus(BuildingStatusReason.Damaged);
                continue;
            }

            if (!building.IsOperational)
            {
                // Any false IsOperational reaching this point is reported as NoRoadConnection.
                building.SetStatus(BuildingStatusReason.NoRoadConnection);
                continue;
            }

            if (data.workersRequired > 0)
            {
                if (populationSystem == null)
                {
                    building.SetStatus(BuildingStatusReason.NoWorkers);
                    continue;
                }

                if (!populationSystem.TryStaffBuilding(building))
                {
                    building.SetStatus(BuildingStatusReason.NoWorkers);
                    continue;
                }
            }
            else
            {
                // Buildings that need no workers still go through TryStaffBuilding, and its result
                // is ignored.
                populationSystem?.TryStaffBuilding(building);
            }

            // Inputs are checked only after TryStaffBuilding has been called for this building in
            // this tick.
            if (!economy.CanAfford(data.consumes))
            {
                building.SetStatus(BuildingStatusReason.NoInputResources);
                continue;
            }

            // CanAfford has just passed for the same list, so the spend's result is ignored.
            // Outputs are credited at once, so a lower-priority building later in the same tick
            // can consume them.
            economy.TrySpend(data.consumes);
            List<ResourceAmount> producedThisTick = ApplyProductionMultipliers(data.produces);
            economy.Add(producedThisTick);
            building.SetStatus(BuildingStatusReason.Working);
        }

        populationSystem?.EndWorkforceTick();
    }

    private List<BuildingInstance> GetSortedBuildings()
    {
        List<BuildingInstance> sorted = new List<BuildingInstance>();

        // Walks backward so RemoveAt does not shift unvisited entries. The copy is therefore in
        // reverse registration order before sorting, and List.Sort is not stable, so equal
        // priorities run in no guaranteed order.
        for (int i = buildings.Count - 1; i >= 0; i--)
        {
            if (buildings[i] == null)
            {
                buildings.RemoveAt(i);
                continue;
            }

            sorted.Add(buildings[i]);
        }

        sorted.Sort((a, b) =>
        {
            int aPriority = a != null && a.Data != null ? a.Data.productionPriority : 0;
            int bPriority = b != null && b.Data != null ? b.Data.productionPriority : 0;
            // Comparing b to a gives descending order, so priority 5 runs before 2. Missing data
            // counts as priority 0.
            return bPriority.CompareTo(aPriority);
        });

        return sorted;
    }

    private bool HasAnyProduction(BuildingData data)
    {
        if (data == null)
        {
            return false;
        }

        bool hasProduces = data.produces != null && data.produces.Count > 0;
        bool hasConsumes = data.consumes != null && data.consumes.Count > 0;
        return hasProduces || hasConsumes;
    }

    public void SetProductionMultiplier(ResourceType resourceType, float multiplier)
    {
        // Negative multipliers become 0, which makes ApplyProductionMultipliers drop that
        // resource's output entirely.
        productionMultipliers[resourceType] = Mathf.Max(0f, multiplier);
        Debug.Log($"Production multiplier for {resourceType} set to {productionMultipliers[resourceType]}");
    }

    public void ResetProductionMultiplier(ResourceType resourceType)
    {
        if (productionMultipliers.ContainsKey(resourceType))
        {
            productionMultipliers.Remove(resourceType);
        }

        Debug.Log($"Production multiplier for {resourceType} reset.");
    }

    private List<ResourceAmount> ApplyProductionMultipliers(List<ResourceAmount> baseProduction)
    {
        List<ResourceAmount> result = new List<ResourceAmount>();
        if (baseProduction == null)
        {
            return result;
        }

        foreach (ResourceAmount produced in baseProduction)
        {
            float multiplier = 1f;
            if (productionMultipliers.TryGetValue(produced.type, out float configuredMultiplier))
            {
                multiplier = configuredMultiplier;
            }

            // Floors the result, then applies a minimum of 1. Amount 3 at 1.5 gives 4, and amount
            // 1 at 0.5 gives 0, raised to 1. A multiplier of 0 gives 0 and the entry is skipped,
            // and types without a configured multiplier use 1.
            int modifiedAmount = Mathf.FloorToInt(produced.amount * multiplier);

            if (produced.amount > 0 && multiplier > 0f && modifiedAmount <= 0)
            {
                modifiedAmount = 1;
            }

            if (modifiedAmount <= 0)
            {
                continue;
            }

            result.Add(new ResourceAmount
            {
                type = produced.type,
                amount = modifiedAmount
            });
        }

        return result;
    }
}
