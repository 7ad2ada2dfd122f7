using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Talks to the online leaderboard server over HTTP. Every method is a coroutine; results come back
/// through the events (or LeaderboardsScreen.ScoresLoaded for score lists). The player is the
/// device id. A failed request is logged and raises nothing, except SetUsername, which reports -1.
/// </summary>
public class HighScoresController : MonoBehaviour
{
    public delegate void ScoreSubmittedHandler(int rank, string mode);
    public delegate void RankReceivedHandler(int rank, int targetScore);
    public delegate void UsernameFoundHandler(string name);
    public delegate void UsernameChangedHandler(int result);

    /// <summary>
    /// Base URL of the leaderboard server.
    /// </summary>
    public static string ServerUrl = Environment.GetEnvironmentVariable("GAME_LEADERBOARD_URL") ?? "http://localhost:8080/";

    public event ScoreSubmittedHandler ScoreSubmittedSuccessEvent;
    public event RankReceivedHandler AllTimeRankReceivedEvent;
    public event RankReceivedHandler TodaysRankReceivedEvent;
    public event UsernameFoundHandler UsernameFoundEvent;
    public event UsernameChangedHandler UsernameChangedEvent;

    private static string DeviceId
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    public IEnumerator SubmitScore(Leaderboards.LeaderboardMode mode, int score)
    {
        WWWForm form = new WWWForm();
        form.AddField("device", DeviceId);
        form.AddField("mode", mode.ToString());
        form.AddField("score", score);
        WWW www = new WWW(Url("submit"), form);
        yield return www;

        if (Failed(www, "submit score"))
        {
            yield break;
        }

        if (ScoreSubmittedSuccessEvent != null)
        {
            ScoreSubmittedSuccessEvent(int.Parse(www.text.Trim()), mode.ToString());
        }
    }

    public IEnumerator GetRank(string mode)
    {
        return GetRank(mode, false);
    }

    /// <summary>
    /// The answer is "rank targetScore"; today's rank counts only the last 24 hours.
    /// </summary>
    public IEnumerator GetRank(string mode, bool today)
    {
        WWW www = new WWW(Url("rank", "device", DeviceId, "mode", mode, "today", today ? "1" : "0"));
        yield return www;

        if (Failed(www, "get rank"))
        {
            yield break;
        }

        string[] parts = www.text.Trim().Split(' ');
        RankReceivedHandler handler = today ? TodaysRankReceivedEvent : AllTimeRankReceivedEvent;
        if (handler != null)
        {
            handler(int.Parse(parts[0]), int.Parse(parts[1]));
        }
    }

    public IEnumerator GetScoresWithin24Hours(string mode, int page, int count)
    {
        return GetScores(Url("scores", "mode", mode, "filter", "today", "page", page.ToString(), "count", count.ToString()));
    }

    public IEnumerator GetScoresPerPage(string mode, int page, int count)
    {
        return GetScores(Url("scores", "mode", mode, "filter", "alltime", "page", page.ToString(), "count", count.ToString()));
    }

    public IEnumerator GetScoresAroundMe(string mode, int count)
    {
        return GetScores(Url("scores", "mode", mode, "filter", "aroundme", "count", count.ToString(), "device", DeviceId));
    }

    public IEnumerator GetUsername()
    {
        WWW www = new WWW(Url("username", "device", DeviceId));
        yield return www;

        if (Failed(www, "get username"))
        {
            yield break;
        }

        if (UsernameFoundEvent != null)
        {
            UsernameFoundEvent(www.text.Trim());
        }
    }

    /// <summary>
    /// Raises 1 when the name is now the player's, 0 when another player has it, -1 when the
    /// request failed.
    /// </summary>
    public IEnumerator SetUsername(string name)
    {
        WWWForm form = new WWWForm();
        form.AddField("device", DeviceId);
        form.AddField("name", name);
        WWW www = new WWW(Url("username"), form);
        yield return www;

        int result = Failed(www, "set username") ? -1 : int.Parse(www.text.Trim());
        if (UsernameChangedEvent != null)
        {
            UsernameChangedEvent(result);
        }
    }

    /// <summary>
    /// The answer is the number of rows found, then one "rank|name|points" line per row.
    /// </summary>
    private IEnumerator GetScores(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        if (Failed(www, "get scores"))
        {
            yield break;
        }

        string[] lines = www.text.Trim().Split('\n');
        List<Score> scores = new List<Score>();
        for (int i = 1; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            int first = line.IndexOf('|');
            int last = line.LastIndexOf('|');
            scores.Add(new Score
            {
                Rank = int.Parse(line.Substring(0, first)),
                Username = line.Substring(first + 1, last - first - 1),
                Points = int.Parse(line.Substring(last + 1))
            });
        }

        GetComponent<LeaderboardsScreen>().ScoresLoaded(scores.ToArray(), int.Parse(lines[0].Trim()));
    }

    private static bool Failed(WWW www, string what)
    {
        if (string.IsNullOrEmpty(www.error))
        {
            return false;
        }
        Debug.LogWarning("Leaderboard server: could not " + what + ": " + www.error);
        return true;
    }

    /// <summary>
    /// The server URL for a request, with query pairs (name, value, name, value...) escaped.
    /// </summary>
    private static string Url(string path, params string[] query)
    {
        string url = ServerUrl.TrimEnd('/') + "/" + path;
        for (int i = 0; i < query.Length; i += 2)
        {
            url += (i == 0 ? "?" : "&") + query[i] + "=" + Uri.EscapeDataString(query[i + 1]);
        }
        return url;
    }
}
