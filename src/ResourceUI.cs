/*
 * Displays the economy's people, food, wood, stone and gold counts in text labels with Russian
 * captions. While enabled it listens to the economy's change event, rewriting every assigned label
 * on each change and once on enable.
 */
using TMPro;
using UnityEngine;

public class ResourceUI : MonoBehaviour
{
    [SerializeField] private EconomySystem economy;

    [Header("Texts")]
    [SerializeField] private TMP_Text peopleText;
    [SerializeField] private TMP_Text foodText;
    [SerializeField] private TMP_Text woodText;
    [SerializeField] private TMP_Text stoneText;
    [SerializeField] private TMP_Text goldText;

    private void OnEnable()
    {
        if (economy != null)
        {
            economy.OnResourcesChanged += Refresh;
        }

        // Draws current values at once rather than waiting for the first change, and does nothing
        // if no economy is assigned.
        Refresh();
    }

    private void OnDisable()
    {
        if (economy != null)
        {
            // Unsubscribing mirrors OnEnable so a disabled UI stops receiving updates.
            economy.OnResourcesChanged -= Refresh;
        }
    }

    private void Refresh()
    {
        if (economy == null)
        {
            return;
        }

        // Unassigned labels are skipped one by one, so the rest still update.
        if (peopleText != null)
        {
            peopleText.text = $"Люди: {economy.Get(ResourceType.People)}";
        }

        if (foodText != null)
        {
            foodText.text = $"Пища: {economy.Get(ResourceType.Food)}";
        }

        if (woodText != null)
        {
            woodText.text = $"Дерево: {economy.Get(ResourceType.Wood)}";
        }

        if (stoneText != null)
        {
            stoneText.text = $"Камень: {economy.Get(ResourceType.Stone)}";
        }

        if (goldText != null)
        {
            goldText.text = $"Золото: {economy.Get(ResourceType.Gold)}";
        }
    }
}
