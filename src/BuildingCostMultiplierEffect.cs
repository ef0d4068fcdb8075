/*
 * Decree effect that sets the building system's cost multiplier to the configured value on Apply
 * and back to 1 on Remove. Both methods read context.buildingSystem directly, so both must be
 * assigned.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "BuildingCostMultiplierEffect",
    menuName = "CityBuilder/Decree Effects/Building Cost Multiplier")]
public class BuildingCostMultiplierEffect : DecreeEffect
{
    [SerializeField] private float multiplier = 1.5f;

    public override void Apply(GameSystemsContext context)
    {
        context.buildingSystem.SetBuildingCostMultiplier(multiplier);
        Debug.Log($"Decree effect applied: building cost x{multiplier}");
    }

    public override void Remove(GameSystemsContext context)
    {
        context.buildingSystem.SetBuildingCostMultiplier(1f);
        Debug.Log("Decree effect removed: building cost reset.");
    }
}
