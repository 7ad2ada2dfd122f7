using UnityEngine;

/// <summary>
/// The result of a finished game, read by the game over screen.
/// </summary>
public class GameplayScore
{
    public int Score { get; private set; }
    public float Time { get; private set; }

    public GameplayScore(int score, float time)
    {
        Score = score;
        Time = time;
    }
}
