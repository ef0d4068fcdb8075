using System;

/// <summary>
/// An amount of one resource, used for costs, production, consumption and starting stock.
/// </summary>
[Serializable]
public struct ResourceAmount
{
    public ResourceType type;
    public int amount;
}
