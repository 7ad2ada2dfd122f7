// The online scores as a player meets them, against the leaderboard server stand-in run in the test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public class OnlineTests : Play
{
    /// <summary>
    /// One client is shared by all tests in the class; it is only used to post and read as other
    /// devices would.
    /// </summary>
    static readonly HttpClient http = new HttpClient();
    readonly LeaderboardServer server;
    readonly string url;
    /// <summary>
    /// Counts the clock reads made by the server; it is written on server threads, hence the
    /// Interlocked increment.
    /// </summary>
    int requests;

    public OnlineTests()
    {
        // Binding port 0 lets the system pick a free loopback port. The probe is stopped at once
        // so the server can bind that port itself.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        url = "http://127.0.0.1:" + port + "/";
        server = new LeaderboardServer(port);
        server.Start();
        HighScoresController.ServerUrl = url;
        // The game reports itself as device "me", the same device whose name the tests set with
        // Send.
        SystemInfo.deviceUniqueIdentifier = "me";
        // The filter outlives the screen (a static); a fresh start of the game has Today.
        typeof(LeaderboardsScreen).GetField("leaderboardFilter", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, Leaderboards.LeaderboardFilter.Today);
    }

    public override void Dispose()
    {
        // The server is stopped before the base teardown, so no reply arrives into a torn-down
        // game.
        server.Stop();
        base.Dispose();
    }

    /// <summary>Posts form fields (name, value, ...) to the server as another device would.</summary>
    void Send(string path, params string[] fields)
    {
        var form = new Dictionary<string, string>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            // Fields come in name/value pairs, and a repeated name keeps its last value.
            form[fields[i]] = fields[i + 1];
        }
        // Blocks on the reply and throws on a non-success status, so a setup post the server
        // refuses fails the test at once.
        http.PostAsync(url + path, new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
    }

    string Get(string query)
    {
        return http.GetStringAsync(url + query).Result;
    }

    /// <summary>The server's clock, counting the requests that read it (submits and Today boards).</summary>
    void CountRequests(TimeSpan shift = default(TimeSpan))
    {
        // Zeroing here means a later count covers only what happens after this call. A shift of
        // -25 hours dates everything submitted next to before today.
        requests = 0;
        server.Clock = () => { Interlocked.Increment(ref requests); return DateTime.UtcNow + shift; };
    }

    /// <summary>Runs frames until the condition holds (server replies come on other threads).</summary>
    void Until(Func<bool> done, string step = "wait 0.1")
    {
        // Up to 300 rounds: 30 s of game time with the default step and about 3 s of real sleep
        // for the server threads. The final assert turns a timeout into a failure.
        for (int i = 0; i < 300 && !done(); i++)
        {
            Run(step);
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    /// <summary>Runs frames for a while, so a request sent would have been answered.</summary>
    void Settle()
    {
        // Two seconds of game time with no condition to meet. It is used where the check is that
        // nothing more happens.
        for (int i = 0; i < 20; i++)
        {
            Run("wait 0.1");
            Thread.Sleep(10);
        }
    }

    static OTTextSprite Sprite(string name)
    {
        return GameObject.Find(name).GetComponent<OTTextSprite>();
    }

    /// <summary>The title the player sees of a pair that slides (NAME and NAME2).</summary>
    static string Shown(string name)
    {
        OTTextSprite first = Sprite(name), second = Sprite(name + "2");
        // During a slide both copies exist. The more opaque one is what the player reads, and on
        // equal alpha the first is taken.
        return second.alpha > first.alpha ? second.text : first.text;
    }

    /// <summary>The leaderboard rows on view, "rank name points".</summary>
    static string[] Rows()
    {
        // Only visible clones count, so rows hidden after a shorter page are left out. The three
        // columns are joined by index, so row i takes the i-th rank, name and score.
        Func<string, string[]> column = name => EngineLoop.Objects.Where(o => o.name == name + "(Clone)")
            .Select(o => o.GetComponent<OTTextSprite>()).Where(t => t.visible).Select(t => t.text).ToArray();
        string[] names = column("PlayerName"), points = column("PlayerScore");
        return column("PlayerRank").Select((rank, i) => rank + " " + names[i] + " " + points[i]).ToArray();
    }

    [Fact]
    public void GameOverSubmitsTheScoreAndLevelAndShowsRanksButPracticeStaysOffline()
    {
        Send("username", "device", "me", "name", "Me");
        Send("submit", "device", "a", "mode", "Arcade", "score", "50000");
        // With the clock 25 hours back, this score counts on the all-time board only.
        CountRequests(TimeSpan.FromHours(-25));
        Send("submit", "device", "old", "mode", "Arcade", "score", "20000");
        CountRequests();

        Start("ArcadeMode");
        PlayToGameOver(() => Answer());
        // Today only device "a" scores higher, giving #2 and a 50,000 target. All time, the older
        // 20,000 is also higher, giving #3, and the nearest score above, 20,000, becomes the
        // target.
        Until(() => Text("Rank_GlobalValue") != "-" && Text("Rank_TodayValue") != "-");
        Assert.Equal("#2", Text("Rank_TodayValue"));
        Assert.Equal(string.Format("{0:n0}", 50000), Text("TargetScore_Today"));
        Assert.Equal("#3", Text("Rank_GlobalValue"));
        Assert.Equal(string.Format("{0:n0}", 20000), Text("TargetScore_AllTime"));
        Assert.True(GameOverScreen.DidWeLevelUpLastGame);
        // Levelling up sends the level too. The Level board answers with its row count on the
        // first line, then rank|name|level rows.
        string level = "1\n1|Me|" + SavedPlayerPrefs.Instance.CurrentLevel;
        Until(() => Get("scores?mode=Level&filter=alltime&page=0&count=10") == level);

        // Ten thousand better players, put straight into the stand-in's store (posting is slow).
        var entries = (IList)typeof(LeaderboardServer).GetField("entries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
        Type entry = entries.GetType().GetGenericArguments()[0];
        // With 10,000 entries above on both boards, a rank past 9999 shows as ">9999".
        for (int i = 0; i < 10000; i++)
        {
            object e = Activator.CreateInstance(entry, true);
            entry.GetField("Device").SetValue(e, "p" + i);
            entry.GetField("Mode").SetValue(e, "Arcade");
            entry.GetField("Score").SetValue(e, 100000);
            entry.GetField("Time").SetValue(e, DateTime.UtcNow);
            entries.Add(e);
        }
        Start("GameOver");
        Until(() => Text("Rank_TodayValue") == ">9999" && Text("Rank_GlobalValue") == ">9999");

        // Practice, at a pace that earns too little XP to level up: nothing is sent.
        CountRequests();
        Start("PracticeMode");
        PlayToGameOver(() => { Answer(); Run("wait 3.5"); });
        Settle();
        Assert.Equal("GameOver", Application.loadedLevelName);
        // Practice makes no submit and no Today request, so the clock is never read.
        Assert.Equal(0, requests);
        string[] online = { "Rank_TodayValue", "Rank_TodayText", "Rank_GlobalValue", "Rank_GlobalText", "Rank_RankText", "TargetScore_AllTime", "TargetScore_Today", "TargetScore_Text" };
        Assert.All(online, name => Assert.False(Sprite(name).visible, name));
    }

    [Fact]
    public void LeaderboardScreenFetchesTenRowsAndPagesThroughModesAndFilters()
    {
        for (int i = 1; i <= 12; i++)
        {
            Send("submit", "device", "d" + i, "mode", "Arcade", "score", (i * 100).ToString());
        }
        Send("username", "device", "me", "name", "Me");
        Send("submit", "device", "me", "mode", "Arcade", "score", "150");
        Send("submit", "device", "d1", "mode", "Reverse", "score", "77");
        CountRequests(TimeSpan.FromHours(-25));
        Send("submit", "device", "old", "mode", "Arcade", "score", "5000");
        CountRequests();

        // A network that does not answer: the fetch shows with its dots growing and starting over.
        TcpListener stalled = new TcpListener(IPAddress.Loopback, 0);
        stalled.Start();
        // This listener takes connections but nothing on it replies, so the fetch stays pending.
        HighScoresController.ServerUrl = "http://127.0.0.1:" + ((IPEndPoint)stalled.LocalEndpoint).Port + "/";
        Start("MainMenu");
        Run("tap LeaderboardsButton");
        var seen = new HashSet<string>();
        // 90 frames of 0.033 s cover about three seconds, long enough for the dots to run from
        // none to four and back.
        for (int i = 0; i < 90; i++)
        {
            Run("wait 0.033");
            seen.Add(Sprite("Title_LoadingScores").visible ? Text("Title_LoadingScores") : "");
        }
        Assert.Superset(new HashSet<string> { "Fetching scores", "Fetching scores.", "Fetching scores..", "Fetching scores...", "Fetching scores...." }, seen);
        stalled.Stop();

        HighScoresController.ServerUrl = url;
        Run("tap RefreshButton");
        // Today's Arcade board holds 13 scores; the 25-hour-old one is left out. Page one is ranks
        // 1 to 10.
        Until(() => Rows().Length == 10);
        Assert.Equal("1 Player12 1200", Rows()[0]);
        Assert.Equal("10 Player3 300", Rows()[9]);
        Assert.False(Sprite("Title_LoadingScores").visible);
        // Previous on the first page keeps it full rather than stepping below page zero.
        Run("tap PreviousButton");
        Until(() => Rows().Length == 10);

        Run("tap NextButton");
        Until(() => Rows().Length == 3);
        // The second page holds the last three, ranks 11 to 13.
        Assert.Equal(new[] { "11 Player2 200", "12 Me 150", "13 Player1 100" }, Rows());
        Run("tap PreviousButton");
        Until(() => Rows().Length == 10);
        Send("submit", "device", "new", "mode", "Arcade", "score", "2000");
        Run("tap RefreshButton");
        Until(() => Rows().Length == 10 && Rows()[0].EndsWith(" 2000"));

        Run("tap LeaderboardRightButton");
        Until(() => Shown("LeaderboardTitle") == "Reverse" && Rows().Length == 1);
        Assert.Equal("1 Player1 77", Rows()[0]);
        // The board choice wraps. Two steps left from Reverse pass Arcade and land on Level, which
        // is empty.
        Run("tap LeaderboardLeftButton", "tap LeaderboardLeftButton");
        Until(() => Shown("LeaderboardTitle") == "Level" && Text("Title_LoadingScores") == "No scores found.");
        Run("tap LeaderboardRightButton");
        // Switching boards shows the fetching text in the same frame, before any reply.
        Assert.Equal("Fetching scores", Text("Title_LoadingScores"));
        Until(() => Shown("LeaderboardTitle") == "Arcade" && Rows().Length == 10);

        Run("tap FilterRightButton");
        // All Time brings in the old 5,000, which now heads the list.
        Until(() => Shown("FilterTitle") == "All Time" && Rows().Length == 10 && Rows()[0] == "1 Player14 5000");
        Run("tap FilterRightButton");
        // All time the board holds 15 scores, so Around Me shows the last ten, ranks 6 to 15, with
        // Me at 14.
        Until(() => Shown("FilterTitle") == "Around Me" && Rows().Contains("14 Me 150"));
        Assert.Equal(10, Rows().Length);
        Run("tap FilterRightButton");
        // The filters wrap from Around Me back to Today, and stepping left returns to Around Me.
        Until(() => Shown("FilterTitle") == "Today" && Rows().Length == 10 && Rows()[0].EndsWith(" 2000"));
        Run("tap FilterLeftButton");
        Until(() => Shown("FilterTitle") == "Around Me" && Rows().Contains("14 Me 150") && Rows()[0].StartsWith("6 "));
    }

    [Fact]
    public void SettingsFetchesTheUsernameAndSendsAValidNewOne()
    {
        Send("username", "device", "me", "name", "Ann");
        Start("MainMenu");
        Run("tap SettingsButton", "wait 1", "tap UsernameButton");
        // Opening the panel fetches the current name from the server and fills the field with it.
        Until(() => GUI.LastDrawn.Contains("field 0: Ann"));

        string[,] refused =
        {
            { "ab", "at least 3 characters" },
            { "Bad_Name", "only contain letters and numbers" },
            { "Ann", "the same thing" }
        };
        for (int i = 0; i < refused.GetLength(0); i++)
        {
            // Each name is refused with a message box. The username button is then tapped so the
            // panel is open for the next try.
            Run("type 0 " + refused[i, 0], "click OK", "wait 0.2");
            Assert.Contains(refused[i, 1], NativeDialogs.Instance.LastMessageBox);
            Run("tap UsernameButton");
        }

        Run("type 0 Ann2024", "click OK");
        Until(() => Printed("box: Success | Username update successful!"));
        // The accepted name is stored on the server under device "me".
        Assert.Equal("Ann2024", Get("username?device=me"));
        // Going back to Ann is allowed: only the current name counts as the same one.
        Run("tap UsernameButton", "type 0 Ann", "click OK");
        Until(() => Get("username?device=me") == "Ann");
    }

    [Fact]
    public void TakenNameReopensThePanelEmptyBoardStopsAndPagePastTheEndStepsBack()
    {
        Send("username", "device", "other", "name", "Taken1");
        // The current name is read first, so the later checks do not depend on what it is.
        string mine = Get("username?device=me");
        Start("MainMenu");
        Run("tap SettingsButton", "wait 1", "tap UsernameButton");
        Until(() => GUI.LastDrawn.Contains("field 0: " + mine));
        Run("type 0 Taken1", "click OK");
        Until(() => Printed("box: Failed | Username already exists, please enter a unique name."));
        Run("wait 0.1");
        // After the taken-name failure the panel reopens by itself, still holding the old name.
        Assert.Contains("label: Change Username", GUI.LastDrawn);
        Assert.Contains("field 0: " + mine, GUI.LastDrawn);
        Assert.Equal(mine, Get("username?device=me"));

        CountRequests();
        Start("MainMenu");
        Run("tap LeaderboardsButton");
        Until(() => Text("Title_LoadingScores") == "No scores found.");
        Settle();
        // Only one clock read happened: the empty Today board was fetched once and not fetched
        // again while settling.
        Assert.Equal(1, requests);
        Assert.Equal("No scores found.", Text("Title_LoadingScores"));

        for (int i = 1; i <= 3; i++)
        {
            Send("submit", "device", "p" + i, "mode", "Arcade", "score", (i * 10).ToString());
        }
        Run("tap RefreshButton");
        Until(() => Rows().Length == 3);
        CountRequests();
        Run("tap NextButton");
        // Frame by frame: the empty page is fetched again at once, with no "No scores found." between.
        Until(() => { Assert.NotEqual("No scores found.", Text("Title_LoadingScores")); return Rows().Length == 3; }, "wait 0.033");
        Settle();
        // Two reads: the empty page past the end, and the page before it fetched again.
        Assert.Equal(2, requests);
        Assert.Equal("1 Player5 30", Rows()[0]);
    }
}
