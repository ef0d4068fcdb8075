/*
 * Decree effect that scales production of one resource type. Apply passes the resource and
 * multiplier to the production system, and Remove calls its reset for the same resource. Both
 * methods return early when the context or production system is missing.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "ResourceProductionMultiplierEffect",
    menuName = "CityBuilder/Decree Effects/Resource Production Multiplier"
)]
public class ResourceProductionMultiplierEffect : DecreeEffect
{
    [SerializeField] private ResourceType resourceType = ResourceType.Food;
    /// <summary>
    /// Defaults target Food at 0.5. Each asset can target a different resource, and Remove resets
    /// only that one.
    /// </summary>
    [SerializeField] private float multiplier = 0.5f;

    public override void Apply(GameSystemsContext context)
    {
        if (context == null || context.productionSystem == null)
            return;

        context.productionSystem.SetProductionMultiplier(resourceType, multiplier);

        Debug.Log($"Decree effect applied: {resourceType} production x{multiplier}");
    }

    public override void Remove(GameSystemsContext context)
    {
        if (context == null || context.productionSystem == null)
            return;

        context.productionSystem.ResetProductionMultiplier(resourceType);

        Debug.Log($"Decree effect removed: {resourceType} production reset.");
    }
}
