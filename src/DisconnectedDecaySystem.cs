/*
 * Damages registered buildings that stay non-operational too long. Every checkInterval seconds,
 * Update runs Tick, which walks the registered list. Tick drops null entries and zeroes the timer
 * of ineligible or operational buildings. For each remaining building it adds checkInterval to the
 * timer. When a timer reaches secondsBeforeDamage, the building is marked damaged, the building
 * system is notified, and the timer is zeroed. Buildings enter and leave through RegisterBuilding
 * and UnregisterBuilding, which keep the list and the timer dictionary in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisconnectedDecaySystem : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private BuildingSystem buildingSystem;

    [Header("Decay Settings")]
    [SerializeField] private bool enableDisconnectedDecay = true;
    [Tooltip("Как часто проверять здания.")]
    [SerializeField] private float checkInterval = 1f;
    [Tooltip("Сколько секунд здание может быть без подключения до повреждения.")]
    [SerializeField] private float secondsBeforeDamage = 30f;
    [Tooltip("Повреждать ли уникальные здания. Для v1 лучше выключить.")]
    [SerializeField] private bool allowUniqueBuildingsToDecay = false;

    private readonly List<BuildingInstance> buildings = new List<BuildingInstance>();
    /// <summary>
    /// Accumulated non-operational time per building, counted in whole checkInterval steps rather
    /// than real elapsed time.
    /// </summary>
    private readonly Dictionary<BuildingInstance, float> disconnectedTimers = new Dictionary<BuildingInstance, float>();
    private float checkTimer = 0f;

    private void Update()
    {
        if (!enableDisconnectedDecay)
            return;

        // checkTimer starts at zero, so the first Tick runs on the first enabled frame. After
        // that, Tick runs roughly once per checkInterval.
        checkTimer -= Time.deltaTime;

        if (checkTimer <= 0f)
        {
            checkTimer = checkInterval;
            Tick();
        }
    }

    public void RegisterBuilding(BuildingInstance building)
    {
        if (building == null)
            return;

        // Each container is checked on its own, so registering a building twice adds no duplicate
        // and keeps its existing timer.
        if (!buildings.Contains(building))
            buildings.Add(building);

        if (!disconnectedTimers.ContainsKey(building))
            disconnectedTimers.Add(building, 0f);
    }

    public void UnregisterBuilding(BuildingInstance building)
    {
        if (building == null)
            return;

        buildings.Remove(building);
        disconnectedTimers.Remove(building);
    }

    private void Tick()
    {
        // Iterating from the end lets RemoveAt drop null entries without skipping the element
        // after them.
        for (int i = buildings.Count - 1; i >= 0; i--)
        {
            BuildingInstance building = buildings[i];

            if (building == null)
            {
                buildings.RemoveAt(i);
                continue;
            }

            if (!ShouldTrackBuilding(building))
            {
                // Ineligible buildings have their timer zeroed, so time counted before they became
                // ineligible does not carry over.
                ResetTimer(building);
                continue;
            }

            if (building.IsOperational)
            {
                ResetTimer(building);
                continue;
            }

            // Example: with checkInterval 1 and secondsBeforeDamage 30, a building that is
            // non-operational for 30 consecutive ticks is damaged on the 30th tick. One
            // operational tick in between restarts the count.
            IncreaseTimer(building);

            if (disconnectedTimers[building] >= secondsBeforeDamage)
            {
                DamageBuilding(building);
                // After damage, IsDamaged makes ShouldTrackBuilding false, so later ticks keep
                // this timer at zero.
                ResetTimer(building);
            }
        }
    }

    private bool ShouldTrackBuilding(BuildingInstance building)
    {
        // A building is eligible only when its construction is complete and it is neither damaged
        // nor destroyed. It must also require a road, not be a road network source, and not be
        // unique unless allowUniqueBuildingsToDecay is set.
        if (building == null || building.Data == null)
            return false;

        if (!building.IsConstructionComplete)
            return false;

        if (building.IsDamaged || building.IsDestroyed)
            return false;

        // Дорогу не наказываем напрямую через этот v1-механизм.
        if (building.Data.requiresRoad == false)
            return false;

        if (building.Data.isRoadNetworkSource)
            return false;

        if (building.Data.isUnique && !allowUniqueBuildingsToDecay)
            return false;

        return true;
    }

    private void IncreaseTimer(BuildingInstance building)
    {
        if (building == null)
            return;

        // The entry is added first because += on an absent dictionary key throws.
        if (!disconnectedTimers.ContainsKey(building))
            disconnectedTimers.Add(building, 0f);

        disconnectedTimers[building] += checkInterval;
    }

    private void ResetTimer(BuildingInstance building)
    {
        if (building == null)
            return;

        // Only existing entries are zeroed. An absent building is not added here.
        if (disconnectedTimers.ContainsKey(building))
            disconnectedTimers[building] = 0f;
    }

    private void DamageBuilding(BuildingInstance building)
    {
        if (building == null || building.Data == null)
            return;

        building.SetDamaged();

        // When no building system is assigned, the notification is skipped, but the building is
        // still marked damaged.
        if (buildingSystem != null)
            buildingSystem.NotifyBuildingStateChanged(building);

        Debug.Log("Disconnected decay damaged building: " + building.Data.buildingName);
    }
}
