/*
 * Copies PopulationSystem statistics into five text fields covering housing, workers, worker
 * demand, staffed buildings and food. OnEnable subscribes Refresh to three change events and
 * OnDisable removes them, so the panel updates only while enabled. Refresh rebuilds every assigned
 * text from the current property values, whichever event fired. Each line marks its problem value
 * in red with a TextMeshPro rich-text color tag and otherwise prints a plain zero.
 */
using UnityEngine;
using TMPro;

public class PopulationUI : MonoBehaviour
{
    [SerializeField] private PopulationSystem populationSystem;

    [Header("Texts")]
    [SerializeField] private TMP_Text populationText;
    [SerializeField] private TMP_Text workersText;
    [SerializeField] private TMP_Text workerDemandText;
    [SerializeField] private TMP_Text buildingsText;
    [SerializeField] private TMP_Text foodStatusText;

    private void OnEnable()
    {
        if (populationSystem != null)
        {
            populationSystem.OnPopulationChanged += Refresh;
            populationSystem.OnWorkforceChanged += Refresh;
            populationSystem.OnFoodConsumptionChanged += Refresh;
        }

        // The immediate Refresh picks up any changes made while the panel was disabled, since
        // events raised then were not received.
        Refresh();
    }

    private void OnDisable()
    {
        if (populationSystem != null)
        {
            // These removals mirror the subscriptions in OnEnable, so the system keeps no handler
            // pointing at a disabled panel.
            populationSystem.OnPopulationChanged -= Refresh;
            populationSystem.OnWorkforceChanged -= Refresh;
            populationSystem.OnFoodConsumptionChanged -= Refresh;
        }
    }

    private void Refresh()
    {
        if (populationSystem == null)
        {
            return;
        }

        if (populationText != null)
        {
            // With TotalPopulation 12, HousingCapacity 10 and HomelessPopulation 2, this renders
            // 12/10 followed by a red +2.
            if (populationSystem.HasHomeless)
            {
                populationText.text =
                    $"Люди: {populationSystem.TotalPopulation}/{populationSystem.HousingCapacity} " +
                    $"<color=red>(+{populationSystem.HomelessPopulation} бездомных)</color>";
            }
            else
            {
                populationText.text =
                    $"Люди: {populationSystem.TotalPopulation}/{populationSystem.HousingCapacity}";
            }
        }

        if (workersText != null)
        {
            workersText.text =
                $"Рабочие: {populationSystem.WorkersAssigned}/{populationSystem.TotalWorkers} занято, " +
                $"{populationSystem.WorkersFree} свободно";
        }

        if (workerDemandText != null)
        {
            if (populationSystem.HasWorkerShortage)
            {
                workerDemandText.text =
                    $"Требуется: {populationSystem.WorkersRequired}, " +
                    $"<color=red>не хватает: {populationSystem.WorkersMissing}</color>";
            }
            else
            {
                // This branch writes a literal 0 rather than reading WorkersMissing.
                workerDemandText.text =
                    $"Требуется: {populationSystem.WorkersRequired}, не хватает: 0";
            }
        }

        if (buildingsText != null)
        {
            // Unlike the other lines, this one branches on the count itself rather than on a flag
            // property.
            if (populationSystem.UnstaffedBuildings > 0)
            {
                buildingsText.text =
                    $"Работает зданий: {populationSystem.WorkingBuildings}, " +
                    $"<color=red>без рабочих: {populationSystem.UnstaffedBuildings}</color>";
            }
            else
            {
                buildingsText.text =
                    $"Работает зданий: {populationSystem.WorkingBuildings}, без рабочих: 0";
            }
        }

        if (foodStatusText != null)
        {
            if (populationSystem.IsStarving)
            {
                // Needed and consumed amounts come from the last tick, so the line reports the
                // previous consumption step, not a live value.
                foodStatusText.text =
                    $"Еда: нужно {populationSystem.FoodNeededLastTick}, " +
                    $"съедено {populationSystem.FoodConsumedLastTick}, " +
                    $"<color=red>голодают: {populationSystem.HungryPopulation}</color>";
            }
            else
            {
                foodStatusText.text =
                    $"Еда: нужно {populationSystem.FoodNeededLastTick}, " +
                    $"съедено {populationSystem.FoodConsumedLastTick}, голодают: 0";
            }
        }
    }
}
