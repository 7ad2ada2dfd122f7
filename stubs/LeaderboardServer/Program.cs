// Stand-in for the game's online leaderboard server (plain replacement, data kept in memory).
using System;

/// <summary>Runs the stand-in on 127.0.0.1 at the port given as the first argument (default 8080).</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        var server = new LeaderboardServer(port);
        server.Start();
        Console.WriteLine("leaderboard server on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }
}
