using UnityEngine;

/// <summary>
/// Arcade and Practice result: accuracy is 0..1.
/// </summary>
public class ArcadeScore : GameplayScore
{
    public float Accuracy { get; private set; }

    public ArcadeScore(int score, float accuracy, float time)
        : base(score, time)
    {
        Accuracy = accuracy;
    }
}
