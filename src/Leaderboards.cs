/*
 * Names the four leaderboard modes and three filters and maps each to the text shown for it. Every
 * declared enum value has an entry, so indexing Mode or Filter with any of them finds one.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The online leaderboards and filters, with the names the leaderboard screen shows for them.
/// </summary>
public static class Leaderboards
{
    public enum LeaderboardMode
    {
        Arcade,
        Reverse,
        Flipped,
        Level
    }

    public enum LeaderboardFilter
    {
        Today,
        AllTime,
        AroundMe
    }

    public static readonly Dictionary<LeaderboardMode, string> Mode = new Dictionary<LeaderboardMode, string>
    {
        { LeaderboardMode.Arcade, "Arcade" },
        { LeaderboardMode.Reverse, "Reverse" },
        { LeaderboardMode.Flipped, "Flipped" },
        { LeaderboardMode.Level, "Level" }
    };

    /// <summary>
    /// The shown text can differ from the enum name: AllTime shows as "All Time" and AroundMe as
    /// "Around Me".
    /// </summary>
    public static readonly Dictionary<LeaderboardFilter, string> Filter = new Dictionary<LeaderboardFilter, string>
    {
        { LeaderboardFilter.Today, "Today" },
        { LeaderboardFilter.AllTime, "All Time" },
        { LeaderboardFilter.AroundMe, "Around Me" }
    };
}
