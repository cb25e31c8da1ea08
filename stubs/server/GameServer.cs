/*
 * Stand-in for the game's web server (not the real one): a small HTTP server on 127.0.0.1 that
 * answers the paths the scripts ask for, in the reply formats their parsing code reads. Apps come
 * from apps.txt, read on each request; names and scores are kept in memory while it runs.
 * Start: dotnet Server.dll [PORT] (default 8765, or GAME_SERVER_PORT).
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

/// <summary>
/// Requests are handled one at a time on a background thread: banner.png comes from the apps file's
/// folder, and every other path goes to Answer under a lock on players, with a null answer sent as
/// a 404. Each apps line is split on '|' into an app id and two URLs. A missing or unknown uid gets
/// a new id from an increasing counter. Scores keep an all-time best and a best per week starting
/// Monday, taken from the replaceable Today clock. Rankings list named players that have a score,
/// highest first and ties by id, sharing ranks, and show at most 100 of them.
/// </summary>
public class GameServer
{
    class Player
    {
        public string Name = string.Empty;
        public string Unit = string.Empty;
        public int Best = -1;
        public readonly Dictionary<DateTime, int> WeekBest = new Dictionary<DateTime, int>();
    }

    const string PublicHost = "http://game-server.example";
    readonly HttpListener listener = new HttpListener();
    readonly string appsFile;
    readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
    int lastUid;

    // Today's date; the week runs Monday to Sunday.
    public Func<DateTime> Today = () => DateTime.Today;

    public GameServer(int port, string appsFile)
    {
        this.appsFile = appsFile;
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    }

    public static void Main(string[] args)
    {
        int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8765");
        new GameServer(port, Path.Combine(AppContext.BaseDirectory, "apps.txt")).Start();
        Console.WriteLine($"server: listening on http://127.0.0.1:{port}/");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    Serve(listener.GetContext());
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException)
                {
                }
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop() => listener.Close();

    void Serve(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath.TrimStart('/');
        byte[] body;
        if (path == "banner.png")
        {
            body = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(appsFile), "banner.png"));
            context.Response.ContentType = "image/png";
        }
        else
        {
            string reply;
            lock (players)
            {
                reply = Answer(path, HttpUtility.ParseQueryString(context.Request.Url.Query, Encoding.UTF8));
            }
            if (reply == null)
            {
                context.Response.StatusCode = 404;
                reply = "not found";
            }
            body = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "text/plain; charset=utf-8";
        }
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    // The reply for a path and its query, or null for an unknown path.
    public string Answer(string path, NameValueCollection q)
    {
        switch (path)
        {
            case "getNewRelease.php":
                return File.Exists(appsFile) ? OtherApps(q["aid"]).Count + "," : "error,";
            case "getBannerURL.php":
                string[] latest = OtherApps(q["aid"]).LastOrDefault();
                return latest == null ? "|" : PublicHost + "/banner.png|" + StoreUrl(latest, q["osid"]);
            case "getTweetURL.php":
                string[] own = Apps().FirstOrDefault(a => a[0] == q["aid"]);
                return own == null ? "NON|NON" : OrNon(own[1]) + "|" + OrNon(own[2]);
            case "rankingNameUpdate.php":
                string name = q["name"];
                if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(new[] { ',', '|', '#' }) >= 0)
                {
                    return "failure";
                }
                int uid = PlayerFor(q["uid"]);
                players[uid].Name = name;
                players[uid].Unit = q["unit"] ?? string.Empty;
                return "success," + uid;
            case "rankingScoreUpdateWeekly.php":
                if (!int.TryParse(q["score"], out int score) || score < 0)
                {
                    return "failure";
                }
                int id = PlayerFor(q["uid"]);
                Player p = players[id];
                p.Unit = q["unit"] ?? p.Unit;
                DateTime week = WeekStart();
                p.Best = Math.Max(p.Best, score);
                p.WeekBest[week] = Math.Max(p.WeekBest.GetValueOrDefault(week, -1), score);
                return "success," + id;
            case "rankingSelect.php":
                return Ranking(q["uid"], pl => pl.Best);
            case "rankingSelectWeekly.php":
                DateTime start = WeekStart();
                return Ranking(q["uid"], pl => pl.WeekBest.GetValueOrDefault(start, -1))
                    + "#" + start.ToString("yyyy/MM/dd") + "," + start.AddDays(6).ToString("yyyy/MM/dd");
            default:
                return null;
        }
    }

    List<string[]> Apps() => !File.Exists(appsFile) ? new List<string[]>() : File.ReadAllLines(appsFile)
        .Where(l => l.Trim() != string.Empty && !l.StartsWith("#")).Select(l => l.Split('|')).ToList();

    List<string[]> OtherApps(string aid) => Apps().Where(a => a[0] != aid).ToList();

    // osid 1 is Android, any other iOS.
    static string StoreUrl(string[] app, string osid) => osid == "1" ? app[2] : app[1];

    static string OrNon(string url) => url == string.Empty ? "NON" : url;

    DateTime WeekStart()
    {
        DateTime today = Today().Date;
        return today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
    }

    // A known uid, or a new one for 0 or an unknown uid.
    int PlayerFor(string uidText)
    {
        if (int.TryParse(uidText, out int uid) && players.ContainsKey(uid))
        {
            return uid;
        }
        players[++lastUid] = new Player();
        return lastUid;
    }

    // ALLCOUNT,MYNAME,MYRANK,MYSCORE,UNIT#RANK,NAME,SCORE,UNIT|... over the players who signed up
    // and have a score; tied scores share a rank.
    string Ranking(string uidText, Func<Player, int> scoreOf)
    {
        var ranked = players.Where(kv => kv.Value.Name != string.Empty && scoreOf(kv.Value) >= 0)
            .OrderByDescending(kv => scoreOf(kv.Value)).ThenBy(kv => kv.Key).ToList();
        Func<Player, int> rankOf = pl => 1 + ranked.Count(kv => scoreOf(kv.Value) > scoreOf(pl));
        string mine = ",,,,";
        if (int.TryParse(uidText, out int uid) && players.TryGetValue(uid, out Player me) && me.Name != string.Empty)
        {
            mine = scoreOf(me) >= 0 ? $",{me.Name},{rankOf(me)},{scoreOf(me)},{me.Unit}" : $",{me.Name},-,0,{me.Unit}";
        }
        return ranked.Count + mine + "#" + string.Join("|", ranked.Take(100)
            .Select(kv => $"{rankOf(kv.Value)},{kv.Value.Name},{scoreOf(kv.Value)},{kv.Value.Unit}"));
    }
}
