using UnityEngine;

/// <summary>
/// One row of an online leaderboard.
/// </summary>
public class Score
{
    public int Rank;
    public string Username;
    public int Points;
}
