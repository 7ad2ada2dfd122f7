using UnityEngine;

/// <summary>
/// Flipped result: accuracy is 0..1 and the time is the time played.
/// </summary>
public class FlippedScore : GameplayScore
{
    public float Accuracy { get; private set; }

    public FlippedScore(int score, float accuracy, float time)
        : base(score, time)
    {
        Accuracy = accuracy;
    }
}
