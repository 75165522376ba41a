/*
 * Runs the built example program end to end against the server process and checks menu behaviour
 * from what it prints, the prefs it saves, and the server's account data and request log. Each
 * test starts a ServerStandIn, or a SongServer when it needs songs of its own, then calls
 * Start.Run one or more times over the same data folder with typed commands. The output is cut
 * into `look` blocks and song-list rows by the small regex helpers below. Later runs on the same
 * folder check what carries over between launches: session, copied songs, offsets and the offline
 * request queue. Extra players and coins come from calling the server's interface actions
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>The server stand-in over the bundled songs and this test's own song folder.</summary>
sealed class SongServer : IDisposable
{
    /// <summary>
    /// A fresh temporary folder per SongServer, handed to the server as its second song folder so
    /// each test controls its own catalogue.
    /// </summary>
    public readonly string Songs = Paths.NewData();
    readonly ServerStandIn server;

    public SongServer(int coins = 0) { server = new ServerStandIn(coins, Songs); }

    public string Log => server.Log;

    public string Get(string path) => server.Get(path);

    /// <summary>A song made from Night Drive's files under another name, with its own info.txt lines and hash.</summary>
    public void Song(string name, string info, string hash)
    {
        // Night Drive's files are the template; each file name has "Night Drive" swapped for the
        // new name.
        string from = Path.Combine(Paths.Root, "stubs", "Server", "Songs", "Night Drive"), to = Path.Combine(Songs, name);
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from))
            File.Copy(f, Path.Combine(to, Path.GetFileName(f).Replace("Night Drive", name)));
        // info.txt is stored encrypted while hash.txt stays plain, and changing the hash later is
        // what makes the game download the song again.
        File.WriteAllText(Path.Combine(to, "info.txt"), Encryption.Encrypt(info));
        File.WriteAllText(Path.Combine(to, "hash.txt"), hash);
    }

    public string Run(string data, string commands) => Start.Run(data, server, commands);

    public void Dispose() => server.Dispose();
}

public class MenuJobs
{
    /// <summary>
    /// Every list item is printed under this same clone path, so splitting on it gives one chunk
    /// per row.
    /// </summary>
    const string Row = "Menu/SongSelect/List/Item(Clone)";
    const string ToList = "wait 1\nclick Menu/Home/Play\nwait 0.3\n";
    /// <summary>
    /// ToDetails reaches the list, then opens the first row's details through its Play button.
    /// </summary>
    const string ToDetails = ToList + "click " + Row + "/Play\nwait 0.5\n";

    // Each `look` printed, with the log lines that follow it.
    static string[] Looks(string o) => o.Split("Cameras\nCameras/Main Camera\n")[1..];
    static string[] Rows(string look) => look.Split(Row + "\n")[1..];
    static string Title(string row) => Regex.Match(row, "/Title \"(.*)\"").Groups[1].Value;
    /// <summary>
    /// Matches only quoted string values, so a key whose value is a number or array gives "".
    /// </summary>
    static string Field(string json, string key) => Regex.Match(json, "\"" + key + "\":\"([^\"]*)\"").Groups[1].Value;
    /// <summary>
    /// Asks the server for the account behind the session the phone saved.
    /// </summary>
    static string Account(Func<string, string> get, string data) => get("/interface/?action=update_session&session_id=" + Prefs.Get(data, "session"));

    // Another player with a score on Night Drive (easy).
    static void Player(ServerStandIn s, string name, int score)
    {
        // Each extra player gets its own session, name and an easy score on Night Drive.
        string sid = Field(s.Get("/interface/?action=start_session"), "session_id");
        s.Get("/interface/?action=update_profile&session_id=" + sid + "&username=" + name);
        s.Get("/interface/?action=submit_score&session_id=" + sid + "&song=Night%20Drive&difficulty=easy&score=" + score);
    }

    [Fact]
    public void LaunchCopiesTheBundledSongsOnceAndKeepsTheSession()
    {
        using var s = new ServerStandIn();
        string data = Paths.NewData(), mark = Path.Combine(data, "Songs", "Tutorial", "mark");
        string o = Start.Run(data, s, "wait 1\nlook\nquit\n");
        Assert.Contains("Menu/Home/Play [button_play]", Looks(o)[0]);
        Assert.True(File.Exists(Path.Combine(data, "Songs", "Synchronization", "Synchronization - Hard.ditto")));
        Assert.False(Directory.Exists(Path.Combine(data, "assets")));
        // After the first launch copies the bundled songs, move_files is saved as "0".
        Assert.Equal("0", Prefs.Get(data, "move_files"));
        string session = Prefs.Get(data, "session");
        Assert.Equal(session, Field(Account(s.Get, data), "session_id"));

        // The marker survives the second launch only if the bundled songs are not copied again.
        File.WriteAllText(mark, "");
        o = Start.Run(data, s, ToList + "look\nclick " + Row + "#2/Lock\nquit\n");
        Assert.True(File.Exists(mark));
        // No song downloads happen when the catalogue matches the bundled copies.
        Assert.DoesNotContain("/songs/", o);
        Assert.Equal(new[] { "NIGHT DRIVE", "PAID TRACK" }, Rows(Looks(o)[0]).Select(Title));
        // The server starts this player with 0 coins, so tapping the second row's lock asks to buy
        // coins.
        Assert.Contains("Dialog: Not enough coins | Would you like to purchase some coins?", o);
        Assert.Equal(session, Prefs.Get(data, "session"));
        Assert.Equal("1", Field(Account(s.Get, data), "id"));
    }

    [Fact]
    public void CatalogueDownloadsChangedSongsAndDeletesDroppedOnes()
    {
        using var s = new SongServer();
        s.Song("Night Drive", "title=Night Drive\neasy=1\nhard=3", "h1");
        // coins=20 makes Old Song a paid song, shown with a lock in the list.
        s.Song("Old Song", "title=Old Song\ncoins=20", "h2");
        string data = Paths.NewData(), nd = Path.Combine(data, "Songs", "Night Drive"), lang = Environment.GetEnvironmentVariable("LC_ALL");
        // On a phone whose language writes decimal commas, the server's offsets still read with their decimal points.
        Environment.SetEnvironmentVariable("LC_ALL", "de_DE.UTF-8");
        string[] rows;
        // LC_ALL is put back even if the run throws, so later tests keep the machine's locale.
        try { rows = Rows(Looks(s.Run(data, ToList + "look\nquit\n"))[0]); }
        finally { Environment.SetEnvironmentVariable("LC_ALL", lang); }
        Assert.Equal(new[] { "NIGHT DRIVE", "OLD SONG" }, rows.Select(Title));
        Assert.Contains(Row + "/Lock [button_lock]", rows[1]);
        Assert.True(File.Exists(Path.Combine(nd, "Night Drive - Easy.ditto")));
        Assert.Equal(("0.12", "0.03"), (Prefs.Get(data, "default_audio_offset"), Prefs.Get(data, "default_display_offset")));

        // A new hash, an extra file and a removed song: the next launch must download Night Drive
        // again, with extra.txt and hash h3, and delete the local Old Song.
        File.WriteAllText(Path.Combine(s.Songs, "Night Drive", "hash.txt"), "h3");
        File.WriteAllText(Path.Combine(s.Songs, "Night Drive", "extra.txt"), "");
        Directory.Delete(Path.Combine(s.Songs, "Old Song"), true);
        s.Run(data, "wait 1\nquit\n");
        Assert.False(Directory.Exists(Path.Combine(data, "Songs", "Old Song")));
        Assert.True(File.Exists(Path.Combine(nd, "extra.txt")));
        Assert.Equal("h3", File.ReadAllText(Path.Combine(nd, "hash.txt")));

        // Without a server the saved default offsets are the calibration's values and no song is lost.
        string o = Start.Run(data, null, "wait 0.5\nclick Menu/Home/Settings\nwait 0.3\nclick Menu/Settings/Calibrate\nwait 0.5\nlook\nquit\n");
        Assert.Contains("Menu/Sync/AudioValue \"0.12\"", o);
        Assert.Contains("Menu/Sync/DisplayValue \"0.03\"", o);
        Assert.True(Directory.Exists(nd));
    }

    [Fact]
    public void SongListDownloadsTogglesPreviewsSelectsAndKeepsPaidSongsLocked()
    {
        using var s = new SongServer();
        // autodownload=0 keeps the song from downloading by itself, and today's date marks it as
        // new.
        s.Song("Zed Manual", "title=Zed Manual\neasy=2\nhard=4\nautodownload=0\ndate=" + DateTime.UtcNow.ToString("MM/dd/yyyy"), "h1");
        string data = Paths.NewData();
        // The sequence tries a download while offline, goes back online, selects Hard, starts and
        // stops the preview, then opens the details, with a look after each step.
        string[] l = Looks(s.Run(data, ToList + "look\noffline\nclick " + Row + "/Download\nwait 2.2\nlook\nonline\nwait 1.5\n" +
            "click " + Row + "/Hard\nclick " + Row + "/Preview\nlook\nclick " + Row + "/Stop\nlook\nclick " + Row + "/Play\nwait 0.5\nlook\nquit\n"));
        string[] rows = Rows(l[0]);
        Assert.Equal(new[] { "Zed Manual" }, rows.Select(Title));
        Assert.Contains(Row + "/Download [button_download]", rows[0]);
        // This block also holds the log lines up to the next look, so the zip requests made after
        // the first look are counted here.
        Assert.True(Regex.Matches(l[0], "songs/Zed%20Manual.zip").Count >= 2);
        // While offline the title stays in its original case with no Play button; once the
        // download finishes back online it shows in upper case.
        Assert.Equal("Zed Manual", Title(l[1]));
        Assert.DoesNotContain(Row + "/Play [button_play]", l[1]);
        Assert.Equal("ZED MANUAL", Title(l[2]));
        Assert.Contains(Row + "/Hard [hard_on]", l[2]);
        Assert.Contains(Row + "/Pip1 [pip_hard]", l[2]);
        Assert.Contains(Row + "/Stop [button_stop]", l[2]);
        // While the preview plays, its button is swapped for Stop, and it comes back after Stop.
        Assert.DoesNotContain(Row + "/Preview [", l[2]);
        Assert.Contains(Row + "/Preview [button_preview]", l[3]);
        Assert.DoesNotContain(Row + "/Stop [", l[3]);
        Assert.Contains("Menu/SongDetails/Title \"ZED MANUAL\"", l[4]);
        // The details screen keeps the Hard choice made in the list.
        Assert.Contains("Menu/SongDetails/Hard [hard_on]", l[4]);

        // The old date keeps Paid Track from showing as new, and 150 coins keeps it locked.
        s.Song("Paid Track", "title=Paid Track\ncoins=150\ndate=06/01/2024", "h2");
        s.Song("Aaa Manual", "title=Aaa Manual\nautodownload=0", "h3");
        string o = s.Run(data, ToList + "look\nclick " + Row + "/Lock\nanswer Yes\nwait 0.5\nlook\nquit\n");
        rows = Rows(Looks(o)[0]);
        Assert.Equal(new[] { "PAID TRACK", "ZED MANUAL", "Aaa Manual" }, rows.Select(Title));
        Assert.Contains(Row + "/Lock [button_lock]", rows[0]);
        Assert.DoesNotContain(Row + "/Play [", rows[0]);
        Assert.DoesNotContain(Row + "/New", rows[0]);
        Assert.Contains(Row + "/New [new]", rows[1]);
        Assert.Contains("Dialog: Not enough coins | Would you like to purchase some coins?", o);
        // Answering Yes to the coin prompt opens the shop, which offers Restore.
        Assert.Contains("Menu/Shop/Restore", Looks(o)[1]);

        // Gives this player 200 coins by passing a coins value along with a score.
        s.Get("/interface/?action=submit_score&session_id=" + Prefs.Get(data, "session") + "&song=x&difficulty=easy&score=1&coins=200");
        o = s.Run(data, ToList + "click " + Row + "/Lock\nanswer No\nwait 0.5\nclick " + Row + "/Lock\nanswer Yes\nwait 0.5\nanswer No\nlook\nquit\n");
        // The unlock prompt appears twice because the first try is answered No.
        Assert.Equal(2, Regex.Matches(o, "Dialog: Unlock\\? \\| Do you want to unlock Paid Track for 150 coins\\?").Count);
        Assert.Contains("Dialog: Not enough coins", o);
        // The accepted unlock reaches the server once and is refused with license_unavailable, so
        // the song stays locked and all 200 coins stay on the account.
        Assert.Single(Regex.Matches(s.Log, "action=unlock_song.*license_unavailable"));
        Assert.Contains(Row + "/Lock [button_lock]", Rows(Looks(o)[0])[0]);
        Assert.Equal("200", Field(Account(s.Get, data), "coins"));
    }

    [Fact]
    public void SongDetailsShowTheLeaderboardWithThePlayersRow()
    {
        using var s = new ServerStandIn();
        Player(s, "Alice", 900);
        Player(s, "Bob", 500);
        string data = Paths.NewData();
        // One look on easy, then one after switching to Hard.
        const string Details = ToDetails + "look\nclick Menu/SongDetails/Hard\nwait 1\nlook\nquit\n";
        string[] l = Looks(Start.Run(data, s, Details));
        Assert.Contains("Menu/SongDetails/Title \"NIGHT DRIVE\"", l[0]);
        // The lines matched between Rank and Name are the row's other printed fields.
        Assert.Matches("Row\\(Clone\\) \\[row_normal\\]\n.*Rank \"1\"\n.*\n.*\n.*Name \"Alice\"", l[0]);
        Assert.Matches("Rank \"2\"\n.*\n.*\n.*Name \"Bob\"", l[0]);
        Assert.DoesNotContain("NoScores", l[0]);
        Assert.Contains("Menu/SongDetails/NoScores \"NO SCORES AVAILABLE\"", l[1]);
        Assert.DoesNotContain("Row(Clone)", l[1]);

        // The phone's own 600 on easy places it between Alice (900) and Bob (500).
        s.Get("/interface/?action=submit_score&session_id=" + Prefs.Get(data, "session") + "&song=Night%20Drive&difficulty=easy&score=600");
        l = Looks(Start.Run(data, s, Details));
        // The player's row uses row_me, shown only once, and appears under the name Player3.
        Assert.Matches("Row\\(Clone\\) \\[row_me\\]\n.*Rank \"2\"\n.*\n.*\n.*Name \"Player3\"", l[0]);
        Assert.Single(Regex.Matches(l[0], "row_me"));
        Assert.Matches("Rank \"3\"\n.*\n.*\n.*Name \"Bob\"", l[0]);
        Assert.Matches("SongDetails/Highscore/Digit \\[0\\]\n.*\\[0\\]\n.*\\[6\\]", l[0]);
        // No score on hard: the counter comes down to 0.
        Assert.Equal(0, RoundKit.Number(l[1], "Menu/SongDetails/Highscore"));
    }

    [Fact]
    public void PrePlayPicksTheOpponentShowsTheAdAndHasThePowerUpConfirmed()
    {
        // The server starts this player with 40 coins.
        using var s = new ServerStandIn(40);
        Player(s, "AliceOfWonderland", 900);
        Player(s, "Bob", 500);
        string data = Paths.NewData();
        // Opens the pre-play screen twice to check the opponent name on each visit, tries two
        // power-ups, then presses Play offline before pressing it again online.
        string o = Start.Run(data, s, ToDetails + "click Menu/SongDetails/Play\nlook\nwait 0.5\nlook\nclick Menu/SongLoaded/Back\nwait 0.3\nclick Menu/SongDetails/Play\nwait 0.5\n" +
            "click Menu/SongLoaded/PowerUp\nclick Menu/SongLoaded/Popup/ENDLESS_COMBO\nanswer Ok\nclick Menu/SongLoaded/PowerUp\nclick Menu/SongLoaded/Popup/LIFE\nlook\n" +
            "offline\nclick Menu/SongLoaded/Play\nwait 0.3\nanswer Ok\nonline\nclick Menu/SongLoaded/Play\nwait 1\nlook\nquit\n");
        string[] l = Looks(o);
        // Right after the click, before any wait, the pre-play screen has no Play button yet.
        Assert.DoesNotContain("Menu/SongLoaded/Play [", l[0]);
        // The opponent's long name is cut to the name's width on each visit.
        Assert.Contains("Menu/SongLoaded/Multi/NameOther \"AliceOfWonde\"", l[1]);
        Assert.Contains("Menu/SongLoaded/Multi/NameOther \"AliceOfWonde\"", l[2]);
        // The opponent is the top score on Night Drive easy, so the multiplayer panel is shown
        // instead of the single one.
        Assert.Contains("Menu/SongLoaded/Multi/ScoreOther \"900\"", l[0]);
        Assert.Contains("Menu/SongLoaded/Multi/NameYou \"Player3\"", l[0]);
        Assert.DoesNotContain("Menu/SongLoaded/Single", l[0]);
        Assert.Contains("Menu/SongLoaded/Play [button_play]", l[1]);
        Assert.Contains("Menu/SongLoaded/Title \"Night Drive\"", l[1]);
        Assert.Matches("showing (applovin|unityads|admob|inmobi)\n", l[1]);
        // ENDLESS_COMBO is refused for coins, while LIFE is accepted into the slot.
        Assert.Contains("Dialog: Not enough coins | You do not have enough coins to use this powerup.", l[1]);
        Assert.Contains("Menu/SongLoaded/PowerUp/LIFE [powerup_life]", l[2]);
        Assert.DoesNotContain("PowerUp/ENDLESS_COMBO [", l[2]);
        // Pressing Play offline cannot confirm the power-up, so the game shows an error and stays
        // on this screen.
        Assert.Contains("Dialog: Error | Could not verify powerup with server. Please try again.", l[2]);
        Assert.Contains("Game/HUD/Score", l[3]);
        Assert.DoesNotContain("Menu/SongLoaded", l[3]);
        // Once the power-up is confirmed online the game starts and the account drops from 40 to
        // 10 coins.
        Assert.Equal("10", Field(Account(s.Get, data), "coins"));
    }

    [Fact]
    public void StoredRequestsMadeOfflineAreSavedAtQuitAndSentOnceOnline()
    {
        using var s = new SongServer();
        string data = Paths.NewData();
        // Picking a country while offline makes the game try to report an achievement, and that
        // request has to wait in the queue.
        s.Run(data, "wait 1\noffline\nclick Menu/Home/Settings\nwait 0.3\nclick Menu/Settings/Country\nwait 0.3\nclick Menu/SelectCountry/List/Item(Clone)\nwait 1\nquit\n");
        // The queue is saved as one string whose entries are separated by a literal backslash-n,
        // each entry encrypted.
        string[] queue = Prefs.Get(data, "queue").Split("\\n", StringSplitOptions.RemoveEmptyEntries);
        Assert.Single(queue);
        // Each stored request carries an RQID, a 36-character GUID, at the end.
        Assert.Matches("action=report_achievement&session_id=\\w+&code=YOUR_ACHIEVEMENT_ID&RQID=[-0-9a-f]{36}$", Encryption.Decrypt(queue[0]));
        Assert.DoesNotContain("YOUR_ACHIEVEMENT_ID", Account(s.Get, data));

        s.Run(data, "wait 1\nquit\n");
        // On the next online launch the queued report is sent and answered ok before the session
        // update.
        Assert.Matches("report_achievement.*RQID.* -> ok\n(.*\n)*.*update_session", s.Log);
        Assert.Contains("\"achievements\":[\"YOUR_ACHIEVEMENT_ID\"]", Account(s.Get, data));
        // Sent requests leave the saved queue empty.
        Assert.Equal("", Prefs.Get(data, "queue"));
    }
}
