using UnityEngine;

/// <summary>
/// Reverse result: the number of targets solved (moves) instead of an accuracy.
/// </summary>
public class ReverseScore : GameplayScore
{
    public int Moves { get; private set; }

    public ReverseScore(int score, int moves, float time)
        : base(score, time)
    {
        Moves = moves;
    }
}
