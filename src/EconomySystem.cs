/*
 * Holds the player's stockpile as one integer per ResourceType and raises OnResourcesChanged after
 * each change. Awake fills every enum value with zero and then applies the starting amounts. Each
 * public accessor also calls EnsureInitialized, so calls that arrive before Awake still find every
 * key. Setters clamp at zero, and spending is refused unless the balance covers it, so balances
 * never go negative. Costs are ResourceAmount lists: CanAfford checks them, TrySpend deducts them,
 * and MultiplyCost and RefundPercent scale them for pricing and refunds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EconomySystem : MonoBehaviour
{
    [Header("Starting Resources")]
    [SerializeField] private List<ResourceAmount> startingResources = new List<ResourceAmount>
    {
        new ResourceAmount { type = ResourceType.People, amount = 5 },
        new ResourceAmount { type = ResourceType.Food, amount = 30 },
        new ResourceAmount { type = ResourceType.Wood, amount = 40 },
        new ResourceAmount { type = ResourceType.Stone, amount = 20 },
        new ResourceAmount { type = ResourceType.Gold, amount = 100 }
    };

    /// <summary>
    /// After EnsureInitialized there is an entry for each enum value, which Get, Add and
    /// GetResourceSummary index directly.
    /// </summary>
    private readonly Dictionary<ResourceType, int> resources = new Dictionary<ResourceType, int>();

    public event Action OnResourcesChanged;

    private void Awake()
    {
        EnsureInitialized();

        foreach (ResourceAmount item in startingResources)
        {
            // Negative starting amounts become 0, and a type listed twice keeps its last entry.
            resources[item.type] = Mathf.Max(0, item.amount);
        }

        NotifyChanged();
    }

    private void EnsureInitialized()
    {
        foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
        {
            if (!resources.ContainsKey(type))
            {
                resources[type] = 0;
            }
        }
    }

    private void NotifyChanged()
    {
        OnResourcesChanged?.Invoke();
    }

    public int Get(ResourceType type)
    {
        EnsureInitialized();
        return resources[type];
    }

    public void Set(ResourceType type, int amount)
    {
        EnsureInitialized();
        resources[type] = Mathf.Max(0, amount);
        NotifyChanged();
    }

    public void Add(ResourceType type, int amount)
    {
        EnsureInitialized();
        // A negative amount withdraws, but the balance floors at 0: a balance of 10 plus -15 gives
        // 0, not -5.
        resources[type] = Mathf.Max(0, resources[type] + amount);
        NotifyChanged();
    }

    public void Add(List<ResourceAmount> amounts)
    {
        if (amounts == null)
        {
            return;
        }

        EnsureInitialized();

        foreach (ResourceAmount item in amounts)
        {
            if (item.amount == 0)
            {
                continue;
            }

            // Here negative entries simply clamp at zero instead of being refused. The event fires
            // once for the whole list.
            resources[item.type] = Mathf.Max(0, resources[item.type] + item.amount);
        }

        NotifyChanged();
    }

    public bool Has(ResourceType type, int amount)
    {
        EnsureInitialized();

        // Zero or negative requests always count as covered, so such a cost never blocks.
        if (amount <= 0)
        {
            return true;
        }

        return resources[type] >= amount;
    }

    public bool CanAfford(List<ResourceAmount> costs)
    {
        if (costs == null)
        {
            return true;
        }

        EnsureInitialized();

        foreach (ResourceAmount cost in costs)
        {
            if (cost.amount <= 0)
            {
                continue;
            }

            // Entries of the same type are checked together, as TrySpend deducts them together.
            int total = 0;
            // Example: entries of Wood 10 and Wood 15 need 25 Wood in total, so a balance of 20
            // fails even though each entry alone would fit.
            foreach (ResourceAmount same in costs)
            {
                if (same.type == cost.type && same.amount > 0)
                {
                    total += same.amount;
                }
            }

            if (!Has(cost.type, total))
            {
                return false;
            }
        }

        return true;
    }

    public bool TrySpend(ResourceType type, int amount)
    {
        EnsureInitialized();

        if (amount <= 0)
        {
            return true;
        }

        if (!Has(type, amount))
        {
            return false;
        }

        resources[type] -= amount;
        NotifyChanged();
        return true;
    }

    public bool TrySpend(List<ResourceAmount> costs)
    {
        if (costs == null)
        {
            return true;
        }

        EnsureInitialized();

        // The whole list is checked before anything is deducted, so a list that fails leaves every
        // balance untouched.
        if (!CanAfford(costs))
        {
            return false;
        }

        foreach (ResourceAmount cost in costs)
        {
            if (cost.amount <= 0)
            {
                continue;
            }

            // No clamp is needed because CanAfford has already shown that each summed per-type
            // total is covered.
            resources[cost.type] -= cost.amount;
        }

        NotifyChanged();
        return true;
    }

    public void RefundPercent(List<ResourceAmount> costs, float percent)
    {
        if (costs == null)
        {
            return;
        }

        EnsureInitialized();

        // Only negative percentages are raised to 0. Values above 1 are kept and refund more than
        // the listed cost.
        float clampedPercent = Mathf.Max(0f, percent);

        foreach (ResourceAmount cost in costs)
        {
            if (cost.amount <= 0)
            {
                continue;
            }

            // Refunds round down: 25 Wood at 0.5 gives 12, and 1 Stone at 0.5 gives 0 and is
            // skipped.
            int refund = Mathf.FloorToInt(cost.amount * clampedPercent);
            if (refund <= 0)
            {
                continue;
            }

            resources[cost.type] += refund;
        }

        NotifyChanged();
    }

    public List<ResourceAmount> MultiplyCost(List<ResourceAmount> baseCost, float multiplier)
    {
        List<ResourceAmount> result = new List<ResourceAmount>();
        if (baseCost == null)
        {
            return result;
        }

        float clampedMultiplier = Mathf.Max(0f, multiplier);

        foreach (ResourceAmount item in baseCost)
        {
            if (item.amount <= 0)
            {
                continue;
            }

            result.Add(new ResourceAmount
            {
                type = item.type,
                amount = Mathf.CeilToInt(item.amount * clampedMultiplier)
            });
        }

        return result;
    }

    public string GetResourceSummary()
    {
        EnsureInitialized();

        // Lists these five types in a fixed order, independent of dictionary order.
        return
            $"People: {resources[ResourceType.People]} | " +
            $"Food: {resources[ResourceType.Food]} | " +
            $"Wood: {resources[ResourceType.Wood]} | " +
            $"Stone: {resources[ResourceType.Stone]} | " +
            $"Gold: {resources[ResourceType.Gold]}";
    }

    public void PrintResources()
    {
        Debug.Log(GetResourceSummary());
    }
}
