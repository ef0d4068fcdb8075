/*
 * Displays one mayor's portrait, name and decree in a closable popup, with a progress line
 * counting mayors. Awake hooks the close button to Hide and hides the root, so the popup appears
 * only once Show gets non-null data. Each UI field is optional and skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MayorPopupUI : MonoBehaviour
{
    [SerializeField] private GameObject root;

    [Header("UI")]
    [SerializeField] private Image portraitImage;
    [SerializeField] private TMP_Text mayorNameText;
    [SerializeField] private TMP_Text decreeTitleText;
    [SerializeField] private TMP_Text decreeBodyText;
    [SerializeField] private TMP_Text progressText;
    [SerializeField] private Button closeButton;

    private void Awake()
    {
        if (closeButton != null)
        {
            closeButton.onClick.AddListener(Hide);
        }

        Hide();
    }

    /// <summary>
    /// index and total are printed as given, with no range check: index 3 and total 10 render as
    /// 3/10 after the label.
    /// </summary>
    public void Show(MayorData mayor, int index, int total)
    {
        // A null mayor leaves the popup in its current state instead of opening it with stale
        // contents.
        if (mayor == null)
        {
            return;
        }

        if (root != null)
        {
            root.SetActive(true);
        }

        if (portraitImage != null)
        {
            portraitImage.sprite = mayor.portrait;
            // Disabling the Image when there is no sprite keeps it from drawing a blank rectangle
            // in place of a portrait.
            portraitImage.enabled = mayor.portrait != null;
        }

        if (mayorNameText != null)
        {
            mayorNameText.text = mayor.mayorName;
        }

        if (decreeTitleText != null)
        {
            decreeTitleText.text = mayor.decreeTitle;
        }

        if (decreeBodyText != null)
        {
            decreeBodyText.text = mayor.decreeText;
        }

        if (progressText != null)
        {
            progressText.text = $"Градоначальник {index}/{total}";
        }
    }

    public void Hide()
    {
        if (root != null)
        {
            root.SetActive(false);
        }
    }
}
