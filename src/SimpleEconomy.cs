/*
 * Integer money store with an affordability check, a spend that deducts only when the amount is
 * affordable, and an unconditional add.
 */
using UnityEngine;

public class SimpleEconomy : MonoBehaviour
{
    [SerializeField] private int currentMoney = 100;

    public int CurrentMoney => currentMoney;

    public bool CanAfford(int amount)
    {
        return currentMoney >= amount;
    }

    /// <summary>
    /// Returns false and leaves money unchanged when the amount exceeds the balance. Spending
    /// exactly the balance succeeds and leaves 0.
    /// </summary>
    public bool TrySpend(int amount)
    {
        if (!CanAfford(amount))
            return false;

        currentMoney -= amount;

        Debug.Log($"Spent {amount}. Money left: {currentMoney}");
        return true;
    }

    public void AddMoney(int amount)
    {
        currentMoney += amount;

        Debug.Log($"Added {amount}. Money now: {currentMoney}");
    }
}
