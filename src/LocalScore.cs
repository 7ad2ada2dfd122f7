using UnityEngine;

/// <summary>
/// One entry of a local score list: the name it was saved under and the points.
/// </summary>
public class LocalScore
{
    public string Name;
    public int Score;

    public LocalScore(string name, int score)
    {
        Name = name;
        Score = score;
    }
}
