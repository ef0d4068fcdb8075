/*
 * Decree effect that damages a random building through the building system. Apply does this once
 * if damageImmediately is set. If repeatDuringRule is set, Apply also creates a runner component
 * on a new scene object, which repeats the damage every interval. Remove destroys that object,
 * which stops the repeats. The two targeting flags are passed unchanged to every damage call.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "DamageRandomBuildingEffect",
    menuName = "CityBuilder/Decree Effects/Damage Random Building")]
public class DamageRandomBuildingEffect : DecreeEffect
{
    [Header("Targeting")]
    [SerializeField] private bool includeUniqueBuildings = false;
    [SerializeField] private bool includeRoadNetworkSources = false;

    [Header("Timing")]
    [SerializeField] private bool damageImmediately = true;
    [SerializeField] private bool repeatDuringRule = false;
    [SerializeField] private float repeatInterval = 20f;

    private GameObject runnerObject;
    private DamageRandomBuildingEffectRunner runner;

    public override void Apply(GameSystemsContext context)
    {
        // A missing context or building system makes Apply do nothing, including not creating a
        // runner, so a later Remove only logs.
        if (context == null || context.buildingSystem == null)
            return;

        if (damageImmediately)
            context.buildingSystem.TryDamageRandomBuilding(
                includeUniqueBuildings,
                includeRoadNetworkSources);

        if (repeatDuringRule)
        {
            // A ScriptableObject asset gets no Update calls, so the repeating countdown lives on a
            // MonoBehaviour attached to a separate GameObject.
            runnerObject = new GameObject("DamageRandomBuildingEffectRunner");
            runner = runnerObject.AddComponent<DamageRandomBuildingEffectRunner>();
            runner.Initialize(
                context.buildingSystem,
                repeatInterval,
                includeUniqueBuildings,
                includeRoadNetworkSources);
        }

        Debug.Log("Decree effect applied: damage random building.");
    }

    public override void Remove(GameSystemsContext context)
    {
        if (runnerObject != null)
        {
            // Destroying the GameObject also destroys the runner on it. Clearing the fields lets a
            // later Apply start a fresh runner.
            Destroy(runnerObject);
            runnerObject = null;
            runner = null;
        }

        Debug.Log("Decree effect removed: damage random building.");
    }
}

public class DamageRandomBuildingEffectRunner : MonoBehaviour
{
    private BuildingSystem buildingSystem;
    private float interval;
    private bool includeUniqueBuildings;
    private bool includeRoadNetworkSources;
    private float timer;

    public void Initialize(
        BuildingSystem system,
        float repeatInterval,
        bool includeUnique,
        bool includeRoadSources)
    {
        buildingSystem = system;
        // The interval is clamped to at least one second, so a repeatInterval of 0.2 becomes 1.
        // The timer starts full, so the first repeat fires one interval after Apply, not at once.
        interval = Mathf.Max(1f, repeatInterval);
        includeUniqueBuildings = includeUnique;
        includeRoadNetworkSources = includeRoadSources;
        timer = interval;
    }

    private void Update()
    {
        // With no building system, Update returns before counting down, so the timer pauses.
        if (buildingSystem == null)
            return;

        timer -= Time.deltaTime;

        if (timer <= 0f)
        {
            // Resetting to the full interval drops any overshoot. With an interval of 20, a frame
            // that takes the timer to -0.05 still schedules the next damage 20 seconds later.
            timer = interval;
            buildingSystem.TryDamageRandomBuilding(
                includeUniqueBuildings,
                includeRoadNetworkSources);
        }
    }
}
