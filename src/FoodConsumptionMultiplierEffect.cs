/*
 * Decree effect that sets the population system's food consumption multiplier to the configured
 * value on Apply and back to 1 on Remove. Both methods return without logging when the context or
 * its population system is missing.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "FoodConsumptionMultiplierEffect",
    menuName = "CityBuilder/Decree Effects/Food Consumption Multiplier")]
public class FoodConsumptionMultiplierEffect : DecreeEffect
{
    [SerializeField] private float multiplier = 2f;

    public override void Apply(GameSystemsContext context)
    {
        if (context == null || context.populationSystem == null)
            return;

        context.populationSystem.SetFoodConsumptionMultiplier(multiplier);
        Debug.Log($"Decree effect applied: food consumption x{multiplier}");
    }

    public override void Remove(GameSystemsContext context)
    {
        if (context == null || context.populationSystem == null)
            return;

        // 1 is passed as the neutral value. No value is saved during Apply.
        context.populationSystem.SetFoodConsumptionMultiplier(1f);
        Debug.Log("Decree effect removed: food consumption reset.");
    }
}
