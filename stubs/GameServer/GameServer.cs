// Stand-in for the game's ranking server (http://ranking.example:3000), which CoreManager.Post reaches through the
// GAME_SERVER_URL setting: a plain HTTP server on 127.0.0.1 that keeps a leaderboard per name in memory and answers
// /ranking/report, /ranking/list/my and /user/register from it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

public sealed class GameServer : IDisposable
{
    private sealed class Entry
    {
        public string UserID;
        public int Score;
    }

    private readonly HttpListener _listener = new HttpListener();
    private readonly Dictionary<string, List<Entry>> _leaderboards = new Dictionary<string, List<Entry>>();
    private readonly Dictionary<string, string> _userNames = new Dictionary<string, string>();

    public string Url { get; private set; }

    public GameServer(int port)
    {
        Url = "http://127.0.0.1:" + port;
        _listener.Prefixes.Add(Url + "/");
        _listener.Start();

        Thread thread = new Thread(Serve);
        thread.IsBackground = true;
        thread.Start();
    }

    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Dispose()
    {
        _listener.Close();
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }

            NameValueCollection form;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                form = HttpUtility.ParseQueryString(reader.ReadToEnd());
            }

            object answer;
            lock (_leaderboards)
            {
                answer = Answer(context.Request.Url.AbsolutePath, form);
            }

            byte[] body = Encoding.UTF8.GetBytes(answer != null ? JsonConvert.SerializeObject(answer) : string.Empty);
            context.Response.StatusCode = answer != null ? 200 : 400;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    private object Answer(string path, NameValueCollection form)
    {
        string userId = form["userid"];
        string leaderboard = form["leaderboard"];
        int score;
        if (string.IsNullOrEmpty(userId))
        {
            return null;
        }

        switch (path)
        {
            case "/user/register":
                _userNames[userId] = form["name"] ?? string.Empty;
                return new { UserID = userId, Name = _userNames[userId] };
            case "/ranking/report":
                if (string.IsNullOrEmpty(leaderboard) || !int.TryParse(form["score"], out score))
                {
                    return null;
                }
                Report(leaderboard, userId, score);
                return new { Ranking = Board(leaderboard).FindIndex(e => e.UserID == userId) };
            case "/ranking/list/my":
                return string.IsNullOrEmpty(leaderboard) ? null : ListMy(Board(leaderboard), userId);
        }
        return null;
    }

    private List<Entry> Board(string leaderboard)
    {
        List<Entry> board;
        if (!_leaderboards.TryGetValue(leaderboard, out board))
        {
            board = new List<Entry>();
            _leaderboards.Add(leaderboard, board);
        }
        return board;
    }

    // A user's best score stays; the board is ordered by score, earlier reports first among equals.
    private void Report(string leaderboard, string userId, int score)
    {
        List<Entry> board = Board(leaderboard);
        Entry entry = board.Find(e => e.UserID == userId);
        if (entry == null)
        {
            entry = new Entry { UserID = userId, Score = score };
            board.Add(entry);
        }
        entry.Score = Math.Max(entry.Score, score);
        _leaderboards[leaderboard] = board.OrderByDescending(e => e.Score).ToList();
    }

    // My rank (0-based, -1 without a score), the top entry, and the members from three above mine to one below.
    private static object ListMy(List<Entry> board, string userId)
    {
        int mine = board.FindIndex(e => e.UserID == userId);
        List<object> members = new List<object>();
        for (int i = Math.Max(0, mine - 3); mine >= 0 && i <= Math.Min(board.Count - 1, mine + 1); i++)
        {
            members.Add(Member(board, i));
        }
        return new { Ranking = mine, Top = board.Count > 0 ? Member(board, 0) : null, Members = members };
    }

    private static object Member(List<Entry> board, int rank)
    {
        return new { UserID = board[rank].UserID, Ranking = rank, Score = board[rank].Score };
    }
}
