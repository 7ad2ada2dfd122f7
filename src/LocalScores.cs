using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Short score lists kept on the device in PlayerPrefs, one string per list ("name:score|name:score").
/// Recent lists hold the newest first, the others the highest first.
/// </summary>
public static class LocalScores
{
    public enum LeaderboardMode
    {
        Arcade,
        ArcadeRecent,
        Reverse,
        ReverseRecent,
        Flipped,
        FlippedRecent
    }

    public enum LeaderboardType
    {
        Recent,
        HighestToLowest
    }

    private const int scoresPerList = 5;
    private const string keyPrefix = "LocalScores_";

    public static void AddScore(LeaderboardMode mode, string name, int score)
    {
        AddScore(mode.ToString(), TypeOf(mode), name, score);
    }

    public static void AddScore(string levelName, LeaderboardType type, string name, int score)
    {
        List<LocalScore> scores = GetScoresAsList(levelName, type);

        // Recent lists put the new score on top. The others put it below every score at least as
        // high, so an equal older score keeps its place.
        int index = 0;
        if (type == LeaderboardType.HighestToLowest)
        {
            while (index < scores.Count && scores[index].Score >= score)
            {
                index++;
            }
        }
        scores.Insert(index, new LocalScore(name, score));

        if (scores.Count > scoresPerList)
        {
            scores.RemoveRange(scoresPerList, scores.Count - scoresPerList);
        }

        List<string> entries = new List<string>();
        foreach (LocalScore item in scores)
        {
            entries.Add(item.Name + ":" + item.Score);
        }
        PlayerPrefs.SetString(keyPrefix + levelName, string.Join("|", entries.ToArray()));
    }

    public static List<LocalScore> GetScoresAsList(LeaderboardMode mode)
    {
        return GetScoresAsList(mode.ToString(), TypeOf(mode));
    }

    /// <summary>
    /// The list is stored already in its order, so the type only matters when adding.
    /// </summary>
    public static List<LocalScore> GetScoresAsList(string levelName, LeaderboardType type)
    {
        List<LocalScore> scores = new List<LocalScore>();
        string saved = PlayerPrefs.GetString(keyPrefix + levelName, "");

        foreach (string entry in saved.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            int colon = entry.LastIndexOf(':');
            scores.Add(new LocalScore(entry.Substring(0, colon), int.Parse(entry.Substring(colon + 1))));
        }

        return scores;
    }

    private static LeaderboardType TypeOf(LeaderboardMode mode)
    {
        return mode.ToString().EndsWith("Recent") ? LeaderboardType.Recent : LeaderboardType.HighestToLowest;
    }
}
