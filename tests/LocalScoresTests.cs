/*
 * Checks the score lists kept in PlayerPrefs. Each test runs on its own temporary prefs file.
 * Seven games are recorded on recent and highest-first boards through both the mode overload and
 * the named-board overload, and every list read back must match.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LocalScoresTests : IDisposable
{
    private readonly string prefsFile = Path.GetTempFileName();

    public LocalScoresTests()
    {
        EngineLoop.Reset();
        // Pointing PlayerPrefs at the new empty file after the reset means no score from another
        // test is read back.
        PlayerPrefs.FilePath = prefsFile;
    }

    public void Dispose()
    {
        File.Delete(prefsFile);
    }

    private static string Shown(System.Collections.Generic.List<LocalScore> scores)
    {
        return string.Join(" ", scores.Select(s => s.Name + ":" + s.Score));
    }

    [Fact]
    public void RecentListsKeepNewestFirstAndHighestListsKeepTheTop()
    {
        int[] played = { 30, 10, 50, 20, 40, 60, 5 };
        for (int i = 0; i < played.Length; i++)
        {
            LocalScores.AddScore(LocalScores.LeaderboardMode.ArcadeRecent, "p" + i, played[i]);
            LocalScores.AddScore(LocalScores.LeaderboardMode.Arcade, "p" + i, played[i]);
            LocalScores.AddScore("PracticeAddEasyRecent", LocalScores.LeaderboardType.Recent, "p" + i, played[i]);
            LocalScores.AddScore("PracticeAddEasy", LocalScores.LeaderboardType.HighestToLowest, "p" + i, played[i]);
        }

        // Each list keeps five entries. The recent lists keep the last five added, newest first
        // (p6 back to p2). The highest lists keep 60, 50, 40, 30 and 20, so 10 and 5 drop out.
        // Reverse is never written and stays empty.
        string newest = "p6:5 p5:60 p4:40 p3:20 p2:50";
        string highest = "p5:60 p2:50 p4:40 p0:30 p3:20";
        Assert.Equal(newest, Shown(LocalScores.GetScoresAsList(LocalScores.LeaderboardMode.ArcadeRecent)));
        Assert.Equal(highest, Shown(LocalScores.GetScoresAsList(LocalScores.LeaderboardMode.Arcade)));
        Assert.Equal(newest, Shown(LocalScores.GetScoresAsList("PracticeAddEasyRecent", LocalScores.LeaderboardType.Recent)));
        Assert.Equal(highest, Shown(LocalScores.GetScoresAsList("PracticeAddEasy", LocalScores.LeaderboardType.HighestToLowest)));
        Assert.Empty(LocalScores.GetScoresAsList(LocalScores.LeaderboardMode.Reverse));
    }
}
