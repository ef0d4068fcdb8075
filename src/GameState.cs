/// <summary>
/// Whether play goes on or has ended in victory or defeat.
/// </summary>
public enum GameState
{
    Playing,
    Victory,
    Defeat
}
