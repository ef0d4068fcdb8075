/*
 * Decree effect that blocks road construction during the rule. Apply passes true and Remove passes
 * false to SetRoadConstructionBlocked. Both methods need context and its buildingSystem assigned.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "DisableRoadConstructionEffect",
    menuName = "CityBuilder/Decree Effects/Disable Road Construction"
)]
public class DisableRoadConstructionEffect : DecreeEffect
{
    public override void Apply(GameSystemsContext context)
    {
        context.buildingSystem.SetRoadConstructionBlocked(true);
        Debug.Log("Decree effect applied: road construction blocked.");
    }

    public override void Remove(GameSystemsContext context)
    {
        context.buildingSystem.SetRoadConstructionBlocked(false);
        Debug.Log("Decree effect removed: road construction allowed.");
    }
}
