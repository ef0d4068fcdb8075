/*
 * Shows an end-of-game panel with a title and body text, and sends its restart and quit buttons to
 * a GameStateSystem. Awake wires both button listeners and then hides the panel, so it stays
 * invisible until ShowVictory or ShowDefeat is called. Every serialized reference is null-checked,
 * so an unassigned one just skips that step.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameResultUI : MonoBehaviour
{
    [Header("Root")]
    [SerializeField] private GameObject root;

    [Header("Texts")]
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text bodyText;

    [Header("Buttons")]
    [SerializeField] private Button restartButton;
    [SerializeField] private Button quitButton;

    [Header("References")]
    [SerializeField] private GameStateSystem gameStateSystem;

    private void Awake()
    {
        if (restartButton != null)
        {
            restartButton.onClick.AddListener(Restart);
        }

        if (quitButton != null)
        {
            quitButton.onClick.AddListener(Quit);
        }

        Hide();
    }

    /// <summary>
    /// Victory and defeat take the same path and differ only in the strings the caller passes;
    /// neither sets any styling of its own.
    /// </summary>
    public void ShowVictory(string title, string body)
    {
        Show(title, body);
    }

    public void ShowDefeat(string title, string body)
    {
        Show(title, body);
    }

    private void Show(string title, string body)
    {
        if (root != null)
        {
            root.SetActive(true);
        }

        if (titleText != null)
        {
            titleText.text = title;
        }

        if (bodyText != null)
        {
            bodyText.text = body;
        }
    }

    public void Hide()
    {
        if (root != null)
        {
            root.SetActive(false);
        }
    }

    /// <summary>
    /// With no gameStateSystem assigned the button stays clickable but does nothing.
    /// </summary>
    private void Restart()
    {
        if (gameStateSystem != null)
        {
            gameStateSystem.RestartScene();
        }
    }

    private void Quit()
    {
        if (gameStateSystem != null)
        {
            gameStateSystem.QuitGame();
        }
    }
}
