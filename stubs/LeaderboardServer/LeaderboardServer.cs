// Stand-in for the game's online leaderboard server (plain replacement, data kept in memory).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

/// <summary>
/// Plain-text HTTP leaderboard on http://127.0.0.1:PORT/. Requests (form fields or query):
/// POST submit (device, mode, score) -> "rank";
/// GET rank (device, mode, today=0|1) -> "rank targetScore";
/// GET scores (mode, filter=today|alltime|aroundme, page, count, device) -> "found" then "rank|name|points" lines;
/// GET username (device) -> "name"; POST username (device, name) -> "1" set, "0" taken.
/// </summary>
public class LeaderboardServer
{
    /// <summary>Runs the stand-in on 127.0.0.1 at the port given as the first argument (default 8080).</summary>
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        new LeaderboardServer(port).Start();
        Console.WriteLine("leaderboard server on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
        Thread.Sleep(Timeout.Infinite);
    }

    private class Entry
    {
        public string Device, Mode;
        public int Score;
        public DateTime Time;
    }

    private class Row
    {
        public string Device;
        public int Best;
        public DateTime Time;
    }

    private readonly HttpListener listener = new HttpListener();
    private readonly List<Entry> entries = new List<Entry>();
    private readonly Dictionary<string, string> names = new Dictionary<string, string>();
    private readonly object gate = new object();

    /// <summary>Current time; tests may replace it to move scores out of the last 24 hours.</summary>
    public Func<DateTime> Clock = () => DateTime.UtcNow;

    public LeaderboardServer(int port)
    {
        // Also by the name localhost, which the game's default URL uses (the listener checks the host).
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Prefixes.Add("http://localhost:" + port + "/");
    }

    public void Start()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }

            int status = 200;
            string body;
            try
            {
                NameValueCollection fields = context.Request.QueryString;
                if (context.Request.HttpMethod == "POST")
                {
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        fields = System.Web.HttpUtility.ParseQueryString(reader.ReadToEnd());
                    }
                }
                lock (gate)
                {
                    body = Answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath.Trim('/'), fields);
                }
                if (body == null)
                {
                    status = 404;
                    body = "not found";
                }
            }
            catch (Exception e)
            {
                status = 400;
                body = e.Message;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    private string Answer(string method, string path, NameValueCollection f)
    {
        string device = f["device"];
        if (device != null)
        {
            NameOf(device);
        }

        if (path == "submit" && method == "POST")
        {
            entries.Add(new Entry { Device = Required(f, "device"), Mode = Required(f, "mode"), Score = int.Parse(Required(f, "score")), Time = Clock() });
            return Rank(Board(f["mode"], false), device)[0].ToString();
        }
        if (path == "rank")
        {
            int[] rank = Rank(Board(Required(f, "mode"), f["today"] == "1"), Required(f, "device"));
            return rank[0] + " " + rank[1];
        }
        if (path == "scores")
        {
            string filter = Required(f, "filter");
            List<Row> board = Board(Required(f, "mode"), filter == "today");
            int count = int.Parse(Required(f, "count"));
            int start;
            if (filter == "aroundme")
            {
                int index = Math.Max(0, board.FindIndex(r => r.Device == Required(f, "device")));
                start = Math.Max(0, Math.Min(index - count / 2, board.Count - count));
            }
            else
            {
                start = int.Parse(Required(f, "page")) * count;
            }
            List<Row> rows = board.Skip(start).Take(count).ToList();
            var text = new StringBuilder(rows.Count.ToString());
            foreach (Row row in rows)
            {
                text.Append('\n').Append(1 + board.Count(r => r.Best > row.Best)).Append('|').Append(NameOf(row.Device)).Append('|').Append(row.Best);
            }
            return text.ToString();
        }
        if (path == "username" && method == "POST")
        {
            string name = Required(f, "name");
            string owner = names.FirstOrDefault(p => string.Equals(p.Value, name, StringComparison.OrdinalIgnoreCase)).Key;
            if (owner != null && owner != Required(f, "device"))
            {
                return "0";
            }
            names[Required(f, "device")] = name;
            return "1";
        }
        if (path == "username")
        {
            return NameOf(Required(f, "device"));
        }
        return null;
    }

    private static string Required(NameValueCollection f, string key)
    {
        string value = f[key];
        if (string.IsNullOrEmpty(value))
        {
            throw new ArgumentException("missing " + key);
        }
        return value;
    }

    /// <summary>The device's name; a device seen for the first time gets a free default name.</summary>
    private string NameOf(string device)
    {
        string name;
        if (!names.TryGetValue(device, out name))
        {
            int number = names.Count + 1;
            while (names.Values.Any(n => string.Equals(n, "Player" + number, StringComparison.OrdinalIgnoreCase)))
            {
                number++;
            }
            name = names[device] = "Player" + number;
        }
        return name;
    }

    /// <summary>Best score per device for a mode (today: only scores of the last 24 hours), best first.</summary>
    private List<Row> Board(string mode, bool today)
    {
        DateTime since = today ? Clock().AddHours(-24) : DateTime.MinValue;
        return entries.Where(e => e.Mode == mode && e.Time > since)
            .GroupBy(e => e.Device)
            .Select(g => g.OrderByDescending(e => e.Score).ThenBy(e => e.Time).First())
            .Select(e => new Row { Device = e.Device, Best = e.Score, Time = e.Time })
            .OrderByDescending(r => r.Best).ThenBy(r => r.Time).ToList();
    }

    /// <summary>
    /// { rank, target }: rank is 1 + devices with a better best; the target is the smallest better best,
    /// or the device's own best when nobody is better (0 when the device has no score on this board).
    /// </summary>
    private static int[] Rank(List<Row> board, string device)
    {
        Row mine = board.FirstOrDefault(r => r.Device == device);
        int best = mine != null ? mine.Best : int.MinValue;
        List<Row> better = board.Where(r => r.Best > best).ToList();
        int target = better.Count > 0 ? better.Min(r => r.Best) : (mine != null ? mine.Best : 0);
        return new[] { 1 + better.Count, target };
    }
}
