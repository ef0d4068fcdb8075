/*
 * Shows the current mayor in persistent widgets and a popup, a countdown of the remaining rule
 * time, and a victory state. Each widget reference is optional and is skipped when unassigned.
 * ShowMayor returns without changing anything when given a null mayor.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MayorUI : MonoBehaviour
{
    [Header("Persistent UI")]
    [SerializeField] private Image portraitImage;
    [SerializeField] private TMP_Text mayorNameText;
    [SerializeField] private TMP_Text decreeTitleText;
    [SerializeField] private TMP_Text timerText;
    [SerializeField] private TMP_Text progressText;

    [Header("Popup")]
    [SerializeField] private MayorPopupUI popupUI;

    public void ShowMayor(MayorData mayor, int index, int total)
    {
        if (mayor == null)
            return;

        if (portraitImage != null)
        {
            portraitImage.sprite = mayor.portrait;
            // The image is hidden when the mayor has no portrait, instead of showing an empty
            // sprite.
            portraitImage.enabled = mayor.portrait != null;
        }

        if (mayorNameText != null)
            mayorNameText.text = mayor.mayorName;

        if (decreeTitleText != null)
            decreeTitleText.text = mayor.decreeTitle;

        if (progressText != null)
            progressText.text = $"Градоначальник {index}/{total}";

        popupUI?.Show(mayor, index, total);
    }

    public void SetTimer(float remaining, float total)
    {
        if (timerText == null)
            return;

        // Remaining time is clamped at zero and rounded up, so 12.1 seconds shows 13 and -0.2
        // shows 0.
        int seconds = Mathf.CeilToInt(Mathf.Max(0f, remaining));
        timerText.text = $"До конца правления: {seconds} сек.";
    }

    public void ShowVictory()
    {
        if (mayorNameText != null)
            mayorNameText.text = "Город выжил";

        if (decreeTitleText != null)
            decreeTitleText.text = "Кампания завершена";

        // The countdown text is cleared because no rule is running after victory.
        if (timerText != null)
            timerText.text = "";

        if (progressText != null)
            progressText.text = "Победа";
    }
}
