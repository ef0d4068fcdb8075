/*
 * Decree effect that toggles the building system's road requirement. Apply passes true to
 * SetIgnoreRoadRequirement and Remove passes false. Both methods need context and its
 * buildingSystem assigned.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "IgnoreRoadRequirementEffect",
    menuName = "CityBuilder/Decree Effects/Ignore Road Requirement"
)]
public class IgnoreRoadRequirementEffect : DecreeEffect
{
    public override void Apply(GameSystemsContext context)
    {
        context.buildingSystem.SetIgnoreRoadRequirement(true);
        Debug.Log("Decree effect applied: buildings ignore road requirement.");
    }

    public override void Remove(GameSystemsContext context)
    {
        context.buildingSystem.SetIgnoreRoadRequirement(false);
        Debug.Log("Decree effect removed: buildings require roads again.");
    }
}
