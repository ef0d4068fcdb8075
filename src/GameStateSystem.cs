/*
 * Tracks whether the session is playing, won or lost, and shows the matching result panel. Start
 * sets the Playing state. While the game is not over, Update checks defeat each frame, which here
 * means total population at or below zero when that rule is enabled. Victory and Defeat both do
 * nothing once either has happened, so the first result sticks. Defeat pauses the game by setting
 * Time.timeScale to 0, and RestartScene and QuitGame first set it back to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStateSystem : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private PopulationSystem populationSystem;
    [SerializeField] private GameResultUI gameResultUI;

    [Header("Defeat Conditions")]
    [SerializeField] private bool loseWhenPopulationIsZero = true;

    private GameState currentState;

    public GameState CurrentState => currentState;
    public bool IsGameOver => currentState == GameState.Victory || currentState == GameState.Defeat;

    private void Start()
    {
        currentState = GameState.Playing;

        if (gameResultUI != null)
        {
            gameResultUI.Hide();
        }
    }

    private void Update()
    {
        if (IsGameOver)
        {
            return;
        }

        CheckDefeatConditions();
    }

    private void CheckDefeatConditions()
    {
        if (!loseWhenPopulationIsZero)
        {
            return;
        }

        if (populationSystem == null)
        {
            return;
        }

        if (populationSystem.TotalPopulation <= 0)
        {
            Defeat("Город прекратил существование по причине полного отсутствия жителей.");
        }
    }

    public void Victory()
    {
        if (IsGameOver)
        {
            return;
        }

        currentState = GameState.Victory;

        if (gameResultUI != null)
        {
            gameResultUI.ShowVictory(
                "Город выжил",
                "Народ недоумевает, но продолжает платить налоги. Вы пережили всех градоначальников."
            );
        }

        Debug.Log("Victory.");
    }

    public void Defeat(string reason)
    {
        if (IsGameOver)
        {
            return;
        }

        currentState = GameState.Defeat;
        // Time.timeScale is global and survives scene loads, which is why the restart and quit
        // paths reset it to 1.
        Time.timeScale = 0f;

        if (gameResultUI != null)
        {
            gameResultUI.ShowDefeat(
                "Город пал",
                reason
            );
        }

        Debug.Log($"Defeat: {reason}");
    }

    public void RestartScene()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void QuitGame()
    {
        Time.timeScale = 1f;
        Debug.Log("Quit game requested.");
        Application.Quit();
    }
}
