/*
 * Runs a campaign of timed mayors. Start builds the shared GameSystemsContext and the campaign
 * order, then starts the campaign if startOnPlay is set. Update counts each mayor's rule down.
 * When a rule expires, AdvanceMayor removes the current effects, moves to the next mayor, applies
 * its effects and refreshes the UI. After the last mayor, WinCampaign stops the countdown and
 * reports victory. If StartCampaign runs before Start, the effects receive a null context.
 */
using System.Collections.Generic;
using UnityEngine;

public class MayorSystem : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private BuildingSystem buildingSystem;
    [SerializeField] private EconomySystem economy;
    [SerializeField] private GridSystem gridSystem;
    [SerializeField] private MayorUI mayorUI;
    [SerializeField] private GameStateSystem gameStateSystem;
    [SerializeField] private PopulationSystem populationSystem;
    [SerializeField] private ProductionSystem productionSystem;

    [Header("Campaign")]
    [SerializeField] private List<MayorData> mayors = new List<MayorData>();
    [SerializeField] private bool startOnPlay = true;

    [Header("Randomization")]
    [SerializeField] private bool randomizeMayorsAfterFirst = true;
    [SerializeField] private bool keepFirstMayorFixed = true;

    private GameSystemsContext context;

    /// <summary>
    /// -1 means no mayor has started yet. AdvanceMayor increments before indexing, so the first
    /// mayor shown is index 0.
    /// </summary>
    private int currentMayorIndex = -1;
    private MayorData currentMayor;
    private float timer;
    private bool campaignActive;

    private readonly List<MayorData> campaignOrder = new List<MayorData>();

    private void Start()
    {
        context = new GameSystemsContext
        {
            buildingSystem = buildingSystem,
            economy = economy,
            gridSystem = gridSystem,
            populationSystem = populationSystem,
            productionSystem = productionSystem
        };

        BuildCampaignOrder();

        if (startOnPlay)
            StartCampaign();
    }

    private void Update()
    {
        if (!campaignActive || currentMayor == null)
            return;

        timer -= Time.deltaTime;
        // remaining can be slightly negative on the frame the rule ends, and MayorUI clamps it at
        // zero.
        mayorUI?.SetTimer(timer, currentMayor.ruleDurationSeconds);

        if (timer <= 0f)
            AdvanceMayor();
    }

    private void BuildCampaignOrder()
    {
        campaignOrder.Clear();

        if (mayors == null || mayors.Count == 0)
        {
            Debug.LogWarning("MayorSystem: no mayors assigned.");
            return;
        }

        if (!randomizeMayorsAfterFirst)
        {
            // Without randomization, the list is copied as is, nulls included, and AdvanceMayor
            // later skips them.
            campaignOrder.AddRange(mayors);
            return;
        }

        if (keepFirstMayorFixed)
        {
            // Only the entries after index 0 are shuffled. If the first entry is null, it is
            // dropped, and a shuffled mayor leads instead.
            MayorData firstMayor = mayors[0];

            if (firstMayor != null)
                campaignOrder.Add(firstMayor);

            List<MayorData> rest = new List<MayorData>();

            for (int i = 1; i < mayors.Count; i++)
            {
                if (mayors[i] != null)
                    rest.Add(mayors[i]);
            }

            Shuffle(rest);
            campaignOrder.AddRange(rest);
        }
        else
        {
            List<MayorData> all = new List<MayorData>();

            foreach (MayorData mayor in mayors)
            {
                if (mayor != null)
                    all.Add(mayor);
            }

            Shuffle(all);
            campaignOrder.AddRange(all);
        }
    }

    private void Shuffle(List<MayorData> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // This is a Fisher–Yates shuffle: each position swaps with a random index from itself
            // to the end. Unity's integer Random.Range excludes the max, so every ordering is
            // equally likely.
            int randomIndex = Random.Range(i, list.Count);

            MayorData temp = list[i];
            list[i] = list[randomIndex];
            list[randomIndex] = temp;
        }
    }

    public void StartCampaign()
    {
        // The order is rebuilt here, so each restart reshuffles.
        BuildCampaignOrder();
        currentMayorIndex = -1;
        campaignActive = true;
        AdvanceMayor();
    }

    private void AdvanceMayor()
    {
        // The outgoing mayor's effects are removed before the index moves. On the first call,
        // currentMayor is null, so nothing is removed.
        RemoveCurrentMayorEffects();

        currentMayorIndex++;

        // Running past the end wins the campaign. An empty order wins on the very first advance.
        if (currentMayorIndex >= campaignOrder.Count)
        {
            WinCampaign();
            return;
        }

        currentMayor = campaignOrder[currentMayorIndex];

        // A null entry is skipped by recursing. currentMayor is null at this point, so the
        // recursive call removes no effects.
        if (currentMayor == null)
        {
            AdvanceMayor();
            return;
        }

        // A duration of 0 or less ends this rule on the next Update.
        timer = currentMayor.ruleDurationSeconds;

        ApplyCurrentMayorEffects();

        // index + 1 gives a 1-based position, so the first of five mayors shows 1/5.
        mayorUI?.ShowMayor(currentMayor, currentMayorIndex + 1, campaignOrder.Count);

        Debug.Log($"New mayor: {currentMayor.mayorName}");
        Debug.Log($"Decree: {currentMayor.decreeTitle}");
    }

    private void ApplyCurrentMayorEffects()
    {
        if (currentMayor == null)
            return;

        foreach (DecreeEffect effect in currentMayor.effects)
        {
            if (effect != null)
                effect.Apply(context);
        }
    }

    private void RemoveCurrentMayorEffects()
    {
        if (currentMayor == null)
            return;

        foreach (DecreeEffect effect in currentMayor.effects)
        {
            if (effect != null)
                effect.Remove(context);
        }
    }

    private void WinCampaign()
    {
        campaignActive = false;
        // Clearing currentMayor makes Update return early and keeps any later AdvanceMayor from
        // removing the last mayor's effects a second time.
        currentMayor = null;

        mayorUI?.ShowVictory();

        if (gameStateSystem != null)
            gameStateSystem.Victory();

        Debug.Log("Campaign completed. The city survived all mayors.");
    }
}
