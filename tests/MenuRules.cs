/*
 * Exercises the menu-side classes directly, without a scripted run: DataManager.UpdateData merging
 * a server song catalogue into the local list and Songs folders, the private song-name and
 * zip-path checks, Http's one-at-a-time sending with offline storage and oldest-first resending,
 * and the opponent chosen on the SongLoaded screen. Each test works in a fresh data folder from
 * Host.Setup. Each test restores the singletons, server address or host state it changed in a
 * finally block, so later tests start clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuRules
{
    /// <summary>
    /// Unity does not run Awake or OnEnable for a component added to an inactive GameObject, so the
    /// test gets a bare component and sets the fields it needs itself.
    /// </summary>
    static T Inactive<T>() where T : Component
    {
        var g = new GameObject(typeof(T).Name);
        g.SetActive(false);
        return g.AddComponent<T>();
    }

    /// <summary>
    /// Builds a catalogue reply: one "songs" key holding a list with one dictionary per tuple. Each
    /// dictionary has the keys name, hash, auto, title and license, in the order given.
    /// </summary>
    static Dictionary<string, object> Catalogue(params (string name, string hash, bool auto, string title, string license)[] songs) =>
        new Dictionary<string, object> { { "songs", songs.Select(s => (object)new Dictionary<string, object> {
            { "name", s.name }, { "hash", s.hash }, { "auto", s.auto }, { "title", s.title }, { "license", s.license } }).ToList() } };

    [Fact]
    public void UpdateDataAddsNewSongsKeepsListedOnesAndDeletesTheRest()
    {
        string data = Paths.NewData();
        Host.Setup(data, "", "");
        try
        {
            var dm = DataManager.instance = Inactive<DataManager>();
            Game.instance = Inactive<Game>();
            dm.downloading = true;
            dm.songs = new List<Song>();
            foreach (string n in new[] { "Kept", "Gone1", "Gone2", "Changed", "Playing" })
            {
                Directory.CreateDirectory(Path.Combine(data, "Songs", n));
                dm.songs.Add(new Song(n, n, "h", true));
            }
            // Making "Playing" the current song keeps it in the list and on disk although no
            // catalogue entry names it, while Gone1 and Gone2, also absent, lose both.
            dm.song = dm.songs[4];
            // The reply holds an unchanged song, one with a new hash, a new song, and two names
            // ("..", "a/b") that would leave the Songs folder. The expected order Kept, Changed,
            // Playing, New Song shows that survivors keep their places, new songs are appended and
            // both bad names are dropped.
            var reply = Catalogue(("Kept", "h", false, "Kept Title", "lic"), ("Changed", "h2", false, "Changed", ""),
                ("New Song", "h3", true, "New", ""), ("..", "h", true, "Up", ""), ("a/b", "h", true, "Sub", ""));
            dm.UpdateData(reply);

            Assert.Equal(new[] { "Kept", "Changed", "Playing", "New Song" }, dm.songs.Select(s => s.internalName));
            Song kept = dm.songs[0], changed = dm.songs[1], added = dm.songs[3];
            Assert.Equal(("Kept Title", true, false, "lic"), (kept.displayName, kept.downloaded, kept.autoDownload, kept.license));
            // Changed's hash no longer matches the local "h", so it counts as not downloaded and
            // is set to download automatically, even though its catalogue entry has auto false.
            Assert.Equal(("h2", false, true), (changed.hash, changed.downloaded, changed.autoDownload));
            Assert.Equal(("New", "h3", false, true), (added.displayName, added.hash, added.downloaded, added.autoDownload));
            // Folder order from Directory.GetDirectories is not defined, so the names are sorted;
            // New Song has no folder because nothing was downloaded.
            Assert.Equal(new[] { "Changed", "Kept", "Playing" }, Directory.GetDirectories(Path.Combine(data, "Songs")).Select(Path.GetFileName).OrderBy(x => x));

            // Once downloaded, a song listed again with the same hash is not downloaded again.
            changed.downloaded = true;
            dm.UpdateData(reply);
            Assert.True(changed.downloaded);

            // Away from a round (no Game), dropped songs go too, and one never downloaded has no folder to delete.
            Game.instance = null;
            dm.UpdateData(Catalogue(("Kept", "h", false, "Kept Title", "lic")));
            Assert.Equal(new[] { "Kept" }, dm.songs.Select(s => s.internalName));
            Assert.Equal(new[] { "Kept" }, Directory.GetDirectories(Path.Combine(data, "Songs")).Select(Path.GetFileName));
        }
        finally
        {
            Host.TearDown();
            DataManager.instance = null;
            Game.instance = null;
        }
    }

    [Fact]
    public void SongNamesAndZipEntriesStayInsideTheirFolders()
    {
        var flags = BindingFlags.NonPublic | BindingFlags.Static;
        Func<string, bool> valid = n => (bool)typeof(DataManager).GetMethod("IsValidSongName", flags).Invoke(null, new object[] { n });
        // Every zip path is joined onto "/data/Temp1/". Path.Combine returns a rooted second
        // argument unchanged, so "/etc/passwd" is checked as it is.
        Func<string, bool> inside = p => (bool)typeof(DataManager).GetMethod("IsInsideFolder", flags).Invoke(null, new object[] { "/data/Temp1/", Path.Combine("/data/Temp1/", p) });
        // Dots are refused only as a whole name, so "..x" passes while "." and ".." fail; any
        // slash, backslash or NUL character fails too.
        Assert.All(new[] { "Night Drive", "a.b", "..x" }, n => Assert.True(valid(n)));
        Assert.All(new[] { null, "", ".", "..", "a/b", "../x", "a\\b", "a\0b" }, n => Assert.False(valid(n)));
        Assert.All(new[] { "Song/info.txt", "Song/../Other/x.mp3" }, p => Assert.True(inside(p)));
        // "../Temp10/x" resolves to /data/Temp10/x, which begins with the characters /data/Temp1
        // yet lies in a sibling folder, so a plain prefix match would wrongly accept it.
        Assert.All(new[] { "../x", "Song/../../x", "../Temp10/x", "/etc/passwd" }, p => Assert.False(inside(p)));
    }

    [Fact]
    public void HttpSendsOneRequestAtATimeAndResendsStoredOnesOldestFirst()
    {
        using var s = new ServerStandIn();
        string server = Settings.server;
        Host.Setup(Paths.NewData(), "", "");
        try
        {
            User.Require();
            Host.Run(0.2f);
            Settings.server = s.Url + "/interface/";

            // A request that needs a session starts one first.
            User.session = "";
            Dictionary<string, object> reply = null;
            Http.Request(Settings.server + "?action=get_songs", (r, e) => reply = r, 1, true);
            Host.Run(0.1f);
            Assert.NotNull(reply);
            Assert.Contains("\"session_id\":\"" + User.session + "\"", s.Get("/interface/?action=update_session&session_id=" + User.session));

            // The second plain request goes out only when the first is answered.
            var answered = new List<string>();
            Http.Request(Settings.server + "?action=get_songs", (r, e) => answered.Add("first"), 1, false);
            Http.Request(Settings.server + "?action=get_songs", (r, e) => answered.Add("second"), 1, false);
            Host.Frame();
            Assert.Equal(new[] { "first" }, answered);
            Host.Frame();
            Assert.Equal(new[] { "first", "second" }, answered);

            // Offline: a plain request reports connection_error; stored ones are queued, their handlers not called.
            Host.offline = true;
            string[] errors = null;
            bool called = false;
            string ach = Settings.server + "?action=report_achievement&session_id=";
            Http.Request(Settings.server + "?action=get_songs", (r, e) => errors = e, 2, false);
            // The two trailing true arguments mark a request for storing. This one has a literal
            // address and no session id, and it is the one later left queued because it cannot
            // connect.
            Http.Request("http://127.0.0.1:9/interface/?action=report_achievement&code=C", (r, e) => called = true, 1, false, true, true);
            Http.Request(ach + User.session + "&code=A", (r, e) => called = true, 1, false, true, true);
            Http.Request(ach + "unknown&code=D", (r, e) => called = true, 1, false, true, true);
            // The field-dictionary overload stores several lines: the address with its RQID
            // appended, then each key and value on its own line, ending in a newline. That is why
            // q[3] splits into four parts with an empty last one.
            Http.Request(ach + User.session, new Dictionary<string, string> { { "code", "B" } }, (r, e) => called = true, 1, false, true, true);
            Host.Run(0.2f);
            Assert.Equal(new[] { "connection_error" }, errors);
            Assert.False(called);
            string[] q = Http.instance.queue.Select(Encryption.Decrypt).ToArray();
            Assert.Equal(4, q.Length);
            Assert.Matches("^http://127.0.0.1:9/interface/\\?action=report_achievement&code=C&RQID=[-0-9a-f]{36}$", q[0]);
            Assert.Matches("&code=A&RQID=[-0-9a-f]{36}$", q[1]);
            Assert.Equal(new[] { ach + User.session, "code", "B", "" }, q[3].Split('\n').Select(l => l.Split("&RQID=")[0]));

            // Online they go out oldest first: one that can't connect goes to the back and stays queued,
            // one the server answers (even with an error) leaves the queue.
            Host.offline = false;
            Host.Run(4);
            // A and B reach the account in that order. D's unknown session gets an error answer,
            // which still removes it, and C cycles to the back as the only entry left.
            Assert.Contains("\"achievements\":[\"A\",\"B\"]", s.Get("/interface/?action=update_session&session_id=" + User.session));
            Assert.Equal(new[] { q[0] }, Http.instance.queue.Select(Encryption.Decrypt));
        }
        finally
        {
            Host.TearDown();
            Settings.server = server;
        }
    }

    [Fact]
    public void PrePlayPicksTheOpponentFromTheBoard()
    {
        InProcess.LoadScene(false);
        try
        {
            Song song = DataManager.instance.songs[0];
            Game.instance.song = song;
            User.id = 7;
            // Fills the chosen difficulty's highscore and board, and gives the other difficulty a
            // 950 highscore and a 990 entry by id 9, so reading the wrong board would show up as
            // opponent 9. Showing SongLoaded picks the opponent; the Multi panel must be active
            // exactly when one exists.
            int? Opponent(Song.Difficulty d, int highscore, params (int score, int id)[] board)
            {
                song.selectedDifficulty = d;
                song.highscoreEasy = d == Song.Difficulty.EASY ? highscore : 950;
                song.highscoreHard = d == Song.Difficulty.EASY ? 950 : highscore;
                song.scoresEasy.Clear();
                song.scoresHard.Clear();
                foreach (var b in board) (d == Song.Difficulty.EASY ? song.scoresEasy : song.scoresHard).Add(new ScoreItem(b.score, b.id, "P" + b.id, "1", "us"));
                (d == Song.Difficulty.EASY ? song.scoresHard : song.scoresEasy).Add(new ScoreItem(990, 9, "P9", "1", "us"));
                MenuManager.instance.ShowScreen("SongLoaded");
                Assert.Equal(Game.opponent != null, Host.Find("Menu/SongLoaded/Multi").activeSelf);
                if (Game.opponent != null) Assert.Equal("P" + Game.opponent.Value.userId, Host.Find("Menu/SongLoaded/Multi/NameOther").GetComponent<TextMesh>().text);
                return Game.opponent?.userId;
            }
            const Song.Difficulty E = Song.Difficulty.EASY;
            // Without a score of their own the player meets the top entry, or the next one when the top is theirs.
            Assert.Equal(2, Opponent(E, 0, (900, 2), (500, 3)));
            Assert.Equal(3, Opponent(E, 0, (900, 7), (500, 3)));
            Assert.Null(Opponent(E, 0, (900, 7)));
            Assert.Null(Opponent(E, 0));
            // Otherwise the entry just above the first score at or below theirs, unless that is theirs or there is none.
            Assert.Equal(3, Opponent(E, 600, (900, 2), (700, 3), (500, 4)));
            Assert.Equal(2, Opponent(E, 700, (900, 2), (700, 7), (500, 4)));
            // At 600 the entry above 500 is the player's own 800, so there is no opponent. At 950
            // the top entry is the first at or below, with nothing above it. At 100 no score is at
            // or below.
            Assert.Null(Opponent(E, 600, (900, 2), (800, 7), (500, 4)));
            Assert.Null(Opponent(E, 950, (900, 2), (500, 3)));
            Assert.Null(Opponent(E, 100, (900, 2), (500, 3)));
            Assert.Equal(4, Opponent(Song.Difficulty.HARD, 600, (900, 2), (700, 4), (500, 3)));
        }
        finally
        {
            Host.TearDown();
        }
    }
}
