/*
 * Tracks population, housing capacity and workforce, and runs two independent timers in Update.
 * One timer is a food tick that eats food from the economy; the other is a growth tick that pays
 * food for new residents. Housing capacity is a base value plus the housing of each registered
 * operational building. Workforce counters build up over a staffing pass that starts with
 * BeginWorkforceTick, calls TryStaffBuilding once per building and ends with EndWorkforceTick.
 * Every population change is written into the economy's People resource, and each group of stats
 * raises its own change event.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopulationSystem : MonoBehaviour
{
    [Header("Population Settings")]
    [SerializeField] private int startingPopulation = 5;
    [SerializeField] private int baseHousingCapacity = 5;

    [Header("Growth")]
    [SerializeField] private bool enableGrowth = true;
    [SerializeField] private float growthTickInterval = 5f;
    [SerializeField] private int growthPerTick = 1;

    /// <summary>
    /// Each growth tick spends this much food first, and adds nobody if the food cannot be paid; a
    /// value of 0 or less, or a missing economy, makes growth free.
    /// </summary>
    [Tooltip("Сколько еды нужно потратить, чтобы население могло вырасти на growthPerTick.")]
    [SerializeField] private int foodRequiredForGrowth = 1;

    [Header("Food Consumption")]
    [SerializeField] private bool enableFoodConsumption = true;

    [Tooltip("Как часто население ест.")]
    [SerializeField] private float foodConsumptionInterval = 5f;

    /// <summary>
    /// Values below 1 are treated as 1 in the food tick, so the division there never uses zero.
    /// </summary>
    [Tooltip("Сколько жителей кормит 1 единица еды за один food tick.")]
    [SerializeField] private int peopleFedPerFood = 4;

    [Tooltip("Сколько жителей умирает за food tick, если есть голод.")]
    [SerializeField] private int starvationDeathsPerTick = 1;

    private readonly List<BuildingInstance> buildings = new List<BuildingInstance>();

    private float foodConsumptionMultiplier = 1f;

    public event System.Action OnPopulationChanged;
    public event System.Action OnWorkforceChanged;
    public event System.Action OnFoodConsumptionChanged;

    public int TotalPopulation => totalPopulation;
    public int HousingCapacity => housingCapacity;
    public int HomelessPopulation => Mathf.Max(0, totalPopulation - housingCapacity);
    public bool HasHomeless => HomelessPopulation > 0;
    public int TotalWorkers => totalPopulation;
    public int WorkersRequired => workersRequiredThisTick;
    public int WorkersAssigned => workersAssignedThisTick;
    public int WorkersFree => Mathf.Max(0, TotalWorkers - workersAssignedThisTick);
    public int WorkersMissing => workersMissingThisTick;
    public int WorkingBuildings => workingBuildingsThisTick;
    public int UnstaffedBuildings => unstaffedBuildingsThisTick;
    public bool HasWorkerShortage => workersMissingThisTick > 0;
    public int FoodNeededLastTick => foodNeededLastTick;
    public int FoodConsumedLastTick => foodConsumedLastTick;
    public int HungryPopulation => hungryPopulation;
    public bool IsStarving => hungryPopulation > 0;
    public float FoodConsumptionMultiplier => foodConsumptionMultiplier;

    private void Awake()
    {
        totalPopulation = Mathf.Max(0, startingPopulation);
        RecalculateHousingCapacity();
        SyncPeopleResource();
        ResetWorkforceStats();
        ResetFoodStats();

        // Both timers start at a full interval, so the first food and growth ticks come one
        // interval after Awake, not on the first frame.
        growthTimer = growthTickInterval;
        foodConsumptionTimer = foodConsumptionInterval;

        NotifyPopulationChanged();
        NotifyWorkforceChanged();
        NotifyFoodConsumptionChanged();
    }

    private void Update()
    {
        // Food runs before growth, so when both ticks land in the same frame, growth already sees
        // any hunger from this food tick.
        UpdateFoodConsumption();
        UpdateGrowth();
    }

    private void UpdateFoodConsumption()
    {
        if (!enableFoodConsumption)
            return;

        foodConsumptionTimer -= Time.deltaTime;

        if (foodConsumptionTimer <= 0f)
        {
            // The timer resets to the full interval instead of carrying the overshoot, so each
            // timer fires at most once per frame and the time past zero is dropped.
            foodConsumptionTimer = foodConsumptionInterval;
            ConsumeFoodForPopulation();
        }
    }

    private void UpdateGrowth()
    {
        if (!enableGrowth)
            return;

        growthTimer -= Time.deltaTime;

        if (growthTimer <= 0f)
        {
            growthTimer = growthTickInterval;
            TryGrowPopulation();
        }
    }

    public void RegisterBuilding(BuildingInstance building)
    {
        if (building == null)
            return;

        if (!buildings.Contains(building))
        {
            buildings.Add(building);
            RefreshHousing();
        }
    }

    public void UnregisterBuilding(BuildingInstance building)
    {
        if (building == null)
            return;

        if (buildings.Remove(building))
        {
            RefreshHousing();
        }
    }

    /// <summary>
    /// Capacity counts only operational buildings and is otherwise recomputed only on register or
    /// unregister, so call this after a registered building's operational state changes; lower
    /// capacity leaves residents homeless rather than removing them.
    /// </summary>
    public void RefreshHousing()
    {
        RecalculateHousingCapacity();
        SyncPeopleResource();
        NotifyPopulationChanged();
    }

    /// <summary>
    /// Counters keep adding up across TryStaffBuilding calls until this resets them.
    /// </summary>
    public void BeginWorkforceTick()
    {
        ResetWorkforceStats();
        NotifyWorkforceChanged();
    }

    /// <summary>
    /// Staffing is all or nothing and first come, first served. With 5 residents, a building
    /// needing 3 gets them and 2 stay free; a second building needing 3 is unstaffed and adds all 3
    /// to the missing count, not 1. Buildings needing no workers always count as working.
    /// </summary>
    public bool TryStaffBuilding(BuildingInstance building)
    {
        if (building == null || building.Data == null)
            return false;

        int required = Mathf.Max(0, building.Data.workersRequired);

        if (required == 0)
        {
            workingBuildingsThisTick++;
            NotifyWorkforceChanged();
            return true;
        }

        workersRequiredThisTick += required;

        int free = TotalWorkers - workersAssignedThisTick;

        if (free >= required)
        {
            workersAssignedThisTick += required;
            workingBuildingsThisTick++;
            NotifyWorkforceChanged();
            return true;
        }

        workersMissingThisTick += required;
        unstaffedBuildingsThisTick++;
        NotifyWorkforceChanged();
        return false;
    }

    public void EndWorkforceTick()
    {
        NotifyWorkforceChanged();
    }

    /// <summary>
    /// Capped at housing: with 8 residents and capacity 10, adding 5 gives 10; at or above capacity
    /// nothing is added.
    /// </summary>
    public void AddPopulation(int amount)
    {
        if (amount <= 0)
            return;

        int oldPopulation = totalPopulation;

        if (totalPopulation >= housingCapacity)
            return;

        totalPopulation = Mathf.Min(totalPopulation + amount, housingCapacity);

        if (totalPopulation != oldPopulation)
        {
            SyncPeopleResource();
            NotifyPopulationChanged();
        }
    }

    public void AddPopulationIgnoringHousing(int amount)
    {
        if (amount <= 0)
            return;

        totalPopulation += amount;
        SyncPeopleResource();
        NotifyPopulationChanged();
    }

    public void RemovePopulation(int amount)
    {
        if (amount <= 0)
            return;

        int oldPopulation = totalPopulation;
        totalPopulation = Mathf.Max(0, totalPopulation - amount);

        if (totalPopulation != oldPopulation)
        {
            SyncPeopleResource();
            NotifyPopulationChanged();
        }
    }

    private void TryGrowPopulation()
    {
        // Housing and hunger are checked before food is spent; hunger comes from the last food
        // tick. Near capacity, the full food cost is still paid even if AddPopulation adds fewer
        // than growthPerTick.
        if (totalPopulation >= housingCapacity)
            return;

        if (IsStarving)
            return;

        if (economy != null && foodRequiredForGrowth > 0)
        {
            List<ResourceAmount> cost = new List<ResourceAmount>
            {
                new ResourceAmount
                {
                    type = ResourceType.Food,
                    amount = foodRequiredForGrowth
                }
            };

            if (!economy.TrySpend(cost))
                return;
        }

        AddPopulation(growthPerTick);
    }

    /// <summary>
    /// Example: 10 residents, 4 fed per food and a multiplier of 1.5 give a base of ceil(10/4)=3
    /// and a need of ceil(3*1.5)=5. With 2 food in stock, both are eaten, floor(2*4/1.5)=5
    /// residents are fed, and 5 are hungry.
    /// </summary>
    private void ConsumeFoodForPopulation()
    {
        ResetFoodStats();

        if (totalPopulation <= 0)
        {
            NotifyFoodConsumptionChanged();
            return;
        }

        int peoplePerFood = Mathf.Max(1, peopleFedPerFood);
        int baseFoodNeeded = Mathf.CeilToInt((float)totalPopulation / peoplePerFood);
        foodNeededLastTick = Mathf.CeilToInt(baseFoodNeeded * foodConsumptionMultiplier);

        // Without an economy every resident counts as hungry, which blocks growth, but this branch
        // returns before any starvation deaths.
        if (economy == null)
        {
            hungryPopulation = totalPopulation;
            NotifyFoodConsumptionChanged();
            return;
        }

        int foodAvailable = economy.Get(ResourceType.Food);

        if (foodAvailable >= foodNeededLastTick)
        {
            List<ResourceAmount> spend = new List<ResourceAmount>
            {
                new ResourceAmount
                {
                    type = ResourceType.Food,
                    amount = foodNeededLastTick
                }
            };

            economy.TrySpend(spend);

            foodConsumedLastTick = foodNeededLastTick;
            hungryPopulation = 0;
            NotifyFoodConsumptionChanged();
            return;
        }

        // Not enough food: all of the stock is eaten, and with none at all foodConsumedLastTick
        // stays 0, so nobody is fed.
        if (foodAvailable > 0)
        {
            List<ResourceAmount> spend = new List<ResourceAmount>
            {
                new ResourceAmount
                {
                    type = ResourceType.Food,
                    amount = foodAvailable
                }
            };

            economy.TrySpend(spend);
            foodConsumedLastTick = foodAvailable;
        }

        // The multiplier is applied here too, so each unit of food feeds fewer people when it is
        // above 1.
        int fedPopulation = Mathf.FloorToInt(foodConsumedLastTick * peoplePerFood / foodConsumptionMultiplier);
        hungryPopulation = Mathf.Max(0, totalPopulation - fedPopulation);

        // hungryPopulation is not lowered after the deaths, and RemovePopulation raises the
        // population event before the food event below.
        if (starvationCanKill && hungryPopulation > 0)
        {
            int deaths = Mathf.Min(starvationDeathsPerTick, hungryPopulation);
            RemovePopulation(deaths);
            Debug.Log($"Starvation: {deaths} people died.");
        }

        NotifyFoodConsumptionChanged();
    }

    private void RecalculateHousingCapacity()
    {
        housingCapacity = Mathf.Max(0, baseHousingCapacity);

        // Walks backwards so RemoveAt on destroyed entries does not skip the next one; Unity's
        // null check also catches destroyed objects.
        for (int i = buildings.Count - 1; i >= 0; i--)
        {
            BuildingInstance instance = buildings[i];
            if (instance == null)
            {
                buildings.RemoveAt(i);
                continue;
            }

            var data = instance.Data;
            if (data == null)
                continue;

            if (!instance.IsOperational)
                continue;

            housingCapacity += Mathf.Max(0, data.housingCapacity);
        }
    }

    private void SyncPeopleResource()
    {
        if (economy != null)
        {
            economy.Set(ResourceType.People, totalPopulation);
        }
    }

    private void ResetWorkforceStats()
    {
        workersRequiredThisTick = 0;
        workersAssignedThisTick = 0;
        workersMissingThisTick = 0;
        workingBuildingsThisTick = 0;
        unstaffedBuildingsThisTick = 0;
    }

    private void ResetFoodStats()
    {
        foodNeededLastTick = 0;
        foodConsumedLastTick = 0;
        hungryPopulation = 0;
    }

    private void NotifyPopulationChanged()
    {
        OnPopulationChanged?.Invoke();
    }

    private void NotifyWorkforceChanged()
    {
        OnWorkforceChanged?.Invoke();
    }

    private void NotifyFoodConsumptionChanged()
    {
        OnFoodConsumptionChanged?.Invoke();
    }

    public void SetFoodConsumptionMultiplier(float multiplier)
    {
        // Negative values become 0; values above 1 raise the food need per tick.
        foodConsumptionMultiplier = Mathf.Max(0f, multiplier);
        NotifyFoodConsumptionChanged();
        Debug.Log($"Food consumption multiplier set to: {foodConsumptionMultiplier}");
    }

    /// <summary>
    /// Optional: without it growth costs no food and every food tick marks all residents hungry.
    /// </summary>
    [Header("References")]
    [SerializeField] private EconomySystem economy;

    [Header("Starvation")]
    [SerializeField] private bool starvationCanKill = false;

    private int totalPopulation;
    private int housingCapacity;

    private int workersRequiredThisTick;
    private int workersAssignedThisTick;
    private int workersMissingThisTick;
    private int workingBuildingsThisTick;
    private int unstaffedBuildingsThisTick;

    private int foodNeededLastTick;
    private int foodConsumedLastTick;
    private int hungryPopulation;

    private float growthTimer;
    private float foodConsumptionTimer;
}
