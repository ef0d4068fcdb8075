/*
 * Decree effect that destroys a random road through the building system. It does this once on
 * Apply if destroyImmediately is set. If repeatDuringRule is set, it repeats while the rule lasts.
 * The repeats run in a runner component on a new scene object whose countdown fires every
 * interval, and Remove destroys that object to stop them.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "DestroyRandomRoadEffect",
    menuName = "CityBuilder/Decree Effects/Destroy Random Road")]
public class DestroyRandomRoadEffect : DecreeEffect
{
    [Header("Timing")]
    [SerializeField] private bool destroyImmediately = true;
    [SerializeField] private bool repeatDuringRule = false;
    [SerializeField] private float repeatInterval = 20f;

    private GameObject runnerObject;
    private DestroyRandomRoadEffectRunner runner;

    public override void Apply(GameSystemsContext context)
    {
        // Without a building system, Apply creates no runner, so a later Remove only logs.
        if (context == null || context.buildingSystem == null)
            return;

        if (destroyImmediately)
            context.buildingSystem.TryDestroyRandomRoad();

        if (repeatDuringRule)
        {
            runnerObject = new GameObject("DestroyRandomRoadEffectRunner");
            runner = runnerObject.AddComponent<DestroyRandomRoadEffectRunner>();
            // The runner starts its countdown full, so the first repeat comes one interval after
            // Apply.
            runner.Initialize(context.buildingSystem, repeatInterval);
        }

        Debug.Log("Decree effect applied: destroy random road.");
    }

    public override void Remove(GameSystemsContext context)
    {
        if (runnerObject != null)
        {
            Destroy(runnerObject);
            runnerObject = null;
            runner = null;
        }

        Debug.Log("Decree effect removed: destroy random road.");
    }
}

public class DestroyRandomRoadEffectRunner : MonoBehaviour
{
    private BuildingSystem buildingSystem;
    private float interval;
    private float timer;

    public void Initialize(BuildingSystem system, float repeatInterval)
    {
        buildingSystem = system;
        // The interval is clamped to at least one second, so a repeatInterval of 0.5 acts as 1.
        interval = Mathf.Max(1f, repeatInterval);
        timer = interval;
    }

    private void Update()
    {
        if (buildingSystem == null)
            return;

        timer -= Time.deltaTime;

        if (timer <= 0f)
        {
            // The timer goes back to the full interval rather than carrying the overshoot, so
            // repeats never bunch up after a long frame.
            timer = interval;
            buildingSystem.TryDestroyRandomRoad();
        }
    }
}
