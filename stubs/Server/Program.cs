// Stand-in for the game's server: the /interface/ actions, the ad mediation file, song zips and
// Facebook pictures, with accounts, sessions and scores kept in memory.
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

class Account
{
    public int Id, Coins;
    public string Name, Avatar = "1", Country = "us", FbId, TwId;
    public List<string> Achievements = new List<string>();
    public Dictionary<string, int> Best = new Dictionary<string, int>(); // "difficulty|song" -> score
    public int TotalPoints => Best.Values.Sum();
}

static class Server
{
    static int startCoins;
    static readonly List<string> songDirs = new List<string>();
    static readonly List<Account> accounts = new List<Account>();
    static readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
    static readonly HashSet<string> doneRequests = new HashSet<string>();

    static readonly string[] badWords = { "darn", "heck", "crap", "dang" };
    static readonly Dictionary<string, int> powerUpPrices = new Dictionary<string, int> {
        { "LIFE", 30 }, { "REDEEMER", 45 }, { "ENDLESS_COMBO", 55 }, { "ENHANCEMENT", 70 }, { "IMMUNITY", 85 } };
    // Known devices ("platform|MANUFACTURER MODEL") with their audio and display offsets.
    static readonly Dictionary<string, (float audio, float display)> syncTable = new Dictionary<string, (float, float)> {
        { "android|StandIn Phone", (0.12f, 0.03f) } };
    const string Mediation = "3\napplovin,unityads,admob,inmobi\nadmob,inmobi,applovin,unity";
    const string Key = "XOR_KEY_PLACEHOLDER";
    static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

    static void Main(string[] args)
    {
        int port = 8765;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--songs": songDirs.Add(args[i + 1]); break;
                case "--coins": startCoins = int.Parse(args[i + 1]); break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        foreach (string d in songDirs)
        {
            if (!Directory.Exists(d)) throw new DirectoryNotFoundException(d);
        }
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("server on http://127.0.0.1:" + port + "/, " + Songs().Count + " songs");
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            string note;
            try { note = Handle(ctx); }
            catch (Exception e)
            {
                note = "500 " + e.GetType().Name + ": " + e.Message;
                try { Send(ctx, 500, "application/json", Json(Error("invalid_request"))); } catch { }
            }
            Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.RawUrl + " -> " + note);
        }
    }

    static string Handle(HttpListenerContext ctx)
    {
        string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
        if (path == "/interface/" || path == "/interface")
        {
            Dictionary<string, object> reply = Action(Params(ctx.Request));
            Send(ctx, 200, "application/json", Json(reply));
            return reply.TryGetValue("errors", out object e) ? "error " + ((string[])e)[0] : "ok";
        }
        if (path == "/interface/mediation_android.txt")
        {
            Send(ctx, 200, "text/plain", Encoding.UTF8.GetBytes(Mediation));
            return "ok";
        }
        string[] parts = path.Trim('/').Split('/');
        if (parts.Length == 2 && parts[0] == "songs" && parts[1].EndsWith(".zip"))
        {
            string name = parts[1].Substring(0, parts[1].Length - 4);
            string dir = Songs().FirstOrDefault(s => s.name == name).dir;
            if (dir == null)
            {
                Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                return "404";
            }
            Send(ctx, 200, "application/zip", Zip(name, dir));
            return "ok zip";
        }
        if (parts.Length == 2 && parts[1] == "picture" || path.EndsWith(".png"))
        {
            Send(ctx, 200, "image/png", Png);
            return "ok png";
        }
        Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        return "404";
    }

    static Dictionary<string, string> Params(HttpListenerRequest req)
    {
        var p = new Dictionary<string, string>();
        int q = req.RawUrl.IndexOf('?');
        Add(p, q < 0 ? "" : req.RawUrl.Substring(q + 1));
        if (req.HasEntityBody && (req.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
        {
            using var r = new StreamReader(req.InputStream, Encoding.UTF8);
            Add(p, r.ReadToEnd());
        }
        return p;
    }

    static void Add(Dictionary<string, string> p, string query)
    {
        var c = HttpUtility.ParseQueryString(query);
        foreach (string k in c.AllKeys)
        {
            if (k != null) p[k] = c[k];
        }
    }

    static string P(Dictionary<string, string> p, string key) => p.TryGetValue(key, out string v) ? v : "";

    static Dictionary<string, object> Action(Dictionary<string, string> p)
    {
        string action = P(p, "action");
        switch (action)
        {
            case "start_session": return NewSession(NewAccount());
            case "get_sync": return Sync(P(p, "platform"), P(p, "device"));
            case "purchase": return Error("purchase_invalid");
            // The catalogue and the boards are public: the game asks for them before its first session.
            case "get_songs": return GetSongs();
            case "get_scores": return GetScores(P(p, "song"));
        }
        string sid = P(p, "session_id");
        sessions.TryGetValue(sid, out Account a);
        // An unknown session (e.g. from before a restart of this stand-in) gets a new account.
        if (action == "update_session") return a == null ? NewSession(NewAccount()) : UserReply(a, sid);
        if (a == null) return Error("session_error");
        string rqid = P(p, "RQID");
        if (rqid != "" && doneRequests.Contains(rqid)) return UserReply(a, sid);

        Dictionary<string, object> reply;
        switch (action)
        {
            case "submit_score": reply = SubmitScore(a, p, sid); break;
            case "report_achievement":
                if (P(p, "code") != "" && !a.Achievements.Contains(P(p, "code"))) a.Achievements.Add(P(p, "code"));
                reply = UserReply(a, sid);
                break;
            case "update_profile": reply = UpdateProfile(a, p, sid); break;
            case "connect_fb": reply = Connect(a, sid, P(p, "fb_id"), x => x.FbId, (x, v) => x.FbId = v); break;
            case "connect_tw": reply = Connect(a, sid, P(p, "twitter_id"), x => x.TwId, (x, v) => x.TwId = v); break;
            case "disconnect_fb": a.FbId = null; reply = UserReply(a, sid); break;
            case "disconnect_tw": a.TwId = null; reply = UserReply(a, sid); break;
            case "unlock_song":
                // No licence is ever issued: a paid song stays locked.
                reply = Error(a.Coins < Price(P(p, "song")) ? "not_enough_coins" : "license_unavailable");
                break;
            case "use_powerup":
                if (!powerUpPrices.TryGetValue(P(p, "powerup"), out int price)) return Error("invalid_powerup");
                if (a.Coins < price) return Error("not_enough_coins");
                a.Coins -= price;
                reply = UserReply(a, sid);
                break;
            case "get_total_scores": reply = TotalScores(a); break;
            default: return Error("unknown_action");
        }
        if (rqid != "" && !reply.ContainsKey("errors")) doneRequests.Add(rqid);
        return reply;
    }

    static Account NewAccount()
    {
        var a = new Account { Id = accounts.Count + 1, Coins = startCoins };
        a.Name = "Player" + a.Id;
        accounts.Add(a);
        return a;
    }

    static Dictionary<string, object> NewSession(Account a)
    {
        string session = Guid.NewGuid().ToString("N");
        sessions[session] = a;
        return UserReply(a, session);
    }

    static Dictionary<string, object> UserReply(Account a, string session)
    {
        return new Dictionary<string, object> {
            { "id", S(a.Id) }, { "session_id", session }, { "username", a.Name }, { "coins", S(a.Coins) },
            { "avatar", a.Avatar }, { "country", a.Country }, { "fb_id", a.FbId }, { "twitter_id", a.TwId },
            { "total_points", S(a.TotalPoints) }, { "ads_disabled_permanently", "0" },
            { "ads_disabled", "0000-00-00 00:00:00" },
            { "songs", new string[0] }, { "licenses", new string[0] }, { "achievements", a.Achievements } };
    }

    static Dictionary<string, object> Error(string code) => new Dictionary<string, object> { { "errors", new[] { code } } };

    static string S(int n) => n.ToString(CultureInfo.InvariantCulture);

    static Dictionary<string, object> Sync(string platform, string device)
    {
        (float audio, float display) o = syncTable.TryGetValue(platform + "|" + device, out var v) ? v : (-1000f, -1000f);
        return new Dictionary<string, object> {
            { "audio_offset", o.audio.ToString(CultureInfo.InvariantCulture) },
            { "display_offset", o.display.ToString(CultureInfo.InvariantCulture) } };
    }

    // Every folder holding hash.txt in each --songs folder, the first of a name winning.
    static List<(string name, string dir)> Songs()
    {
        var list = new List<(string name, string dir)>();
        foreach (string root in songDirs)
        {
            foreach (string d in Directory.GetDirectories(root).OrderBy(x => x, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(d);
                if (File.Exists(Path.Combine(d, "hash.txt")) && !list.Any(s => s.name == name)) list.Add((name, d));
            }
        }
        return list;
    }

    // info.txt: the game's encryption of "key=value" lines (title, coins, ...).
    static Dictionary<string, string> Info(string dir)
    {
        var info = new Dictionary<string, string>();
        try
        {
            string s = Encoding.UTF8.GetString(Convert.FromBase64String(
                File.ReadAllText(Path.Combine(dir, "info.txt")).Replace("\r", "").Trim()));
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++) sb.Append((char)(s[i] ^ Key[i % Key.Length]));
            foreach (string line in sb.ToString().Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) info[line.Substring(0, eq).ToLowerInvariant()] = line.Substring(eq + 1);
            }
        }
        catch (Exception) { }
        return info;
    }

    static int Price(string song)
    {
        string dir = Songs().FirstOrDefault(s => s.name == song).dir;
        return dir != null && Info(dir).TryGetValue("coins", out string c) && int.TryParse(c, out int n) ? n : 0;
    }

    static Dictionary<string, object> GetSongs()
    {
        var list = new List<object>();
        foreach (var s in Songs())
        {
            // info.txt "autodownload=0" lists a song the player downloads by hand.
            var info = Info(s.dir);
            list.Add(new Dictionary<string, object> {
                { "name", s.name }, { "hash", File.ReadAllLines(Path.Combine(s.dir, "hash.txt"))[0] },
                { "auto", !(info.TryGetValue("autodownload", out string a) && a == "0") },
                { "title", info.TryGetValue("title", out string t) && t != "" ? t : s.name }, { "license", "" } });
        }
        return new Dictionary<string, object> { { "songs", list } };
    }

    static byte[] Zip(string name, string dir)
    {
        using var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
        {
            foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
            {
                zip.CreateEntryFromFile(f, name + "/" + Path.GetRelativePath(dir, f).Replace('\\', '/'), CompressionLevel.Fastest);
            }
        }
        return ms.ToArray();
    }

    static Dictionary<string, object> GetScores(string song)
    {
        var reply = new Dictionary<string, object>();
        foreach (string diff in new[] { "easy", "hard" })
        {
            var rows = accounts.Where(x => x.Best.ContainsKey(diff + "|" + song))
                .OrderByDescending(x => x.Best[diff + "|" + song]).ThenBy(x => x.Id).ToList();
            reply[diff] = rows.Take(50).Select(x => new Dictionary<string, object> {
                { "score", S(x.Best[diff + "|" + song]) }, { "user_id", S(x.Id) }, { "username", x.Name },
                { "avatar", x.Avatar }, { "country", x.Country } }).ToList();
            reply["worst_" + diff] = rows.Count == 0 ? "-1" : S(rows[rows.Count - 1].Best[diff + "|" + song]);
        }
        return reply;
    }

    static Dictionary<string, object> SubmitScore(Account a, Dictionary<string, string> p, string sid)
    {
        string diff = P(p, "difficulty");
        if (diff != "easy" && diff != "hard") return Error("invalid_request");
        int score = int.Parse(P(p, "score"), CultureInfo.InvariantCulture);
        int coins = P(p, "coins") == "" ? 0 : int.Parse(P(p, "coins"), CultureInfo.InvariantCulture);
        string key = diff + "|" + P(p, "song");
        if (!a.Best.TryGetValue(key, out int best) || score > best) a.Best[key] = score;
        a.Coins += coins;
        return UserReply(a, sid);
    }

    static Dictionary<string, object> UpdateProfile(Account a, Dictionary<string, string> p, string sid)
    {
        string name = P(p, "username");
        string bad = badWords.FirstOrDefault(w => name.ToLowerInvariant().Contains(w));
        if (bad != null) return Error("bad_word_" + bad);
        if (name != "" && accounts.Any(x => x != a && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)))
            return Error("username_taken");
        if (name != "") a.Name = name;
        if (P(p, "avatar") != "") a.Avatar = P(p, "avatar");
        if (P(p, "country") != "") a.Country = P(p, "country");
        return UserReply(a, sid);
    }

    // A social id already linked to another account answers with that account (and a session for it).
    static Dictionary<string, object> Connect(Account a, string sid, string id, Func<Account, string> get, Action<Account, string> set)
    {
        if (id == "") return Error("invalid_request");
        Account other = accounts.FirstOrDefault(x => x != a && get(x) == id);
        if (other != null) return NewSession(other);
        set(a, id);
        return UserReply(a, sid);
    }

    static Dictionary<string, object> TotalScores(Account a)
    {
        var ranked = accounts.OrderByDescending(x => x.TotalPoints).ThenBy(x => x.Id).ToList();
        var shown = ranked.Take(50).ToList();
        if (!shown.Contains(a)) shown[shown.Count - 1] = a;
        var rows = shown.Select(x => new Dictionary<string, object> {
            { "position", S(ranked.IndexOf(x) + 1) }, { "total_points", S(x.TotalPoints) }, { "user_id", S(x.Id) },
            { "username", x.Name }, { "avatar", x.Avatar }, { "country", x.Country } }).ToList();
        return new Dictionary<string, object> { { "scores", rows } };
    }

    static byte[] Json(Dictionary<string, object> o) => JsonSerializer.SerializeToUtf8Bytes(o);

    static void Send(HttpListenerContext ctx, int status, string type, byte[] body)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body, 0, body.Length);
        ctx.Response.Close();
    }
}
