using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using Xunit;
using static Start;
using static RoundKit;

// Rounds driven through the start with keys timed to the chart: the song (Night Drive, 120 bpm) starts a
// fixed number of frames after the click that starts it, so a key is on time at frame 30 * beat + lead.
static class RoundKit
{
    // From the Play click; with a power-up (the server confirms it first); from Retry or Restart (the scene reloads first).
    public const int Lead = 7, LeadPowerUp = 8, LeadRetry = 38;
    // Night Drive, easy: the notes of its four Do sections.
    public static readonly (float b, char k)[] Easy = { (8, 'L'), (9, 'R'), (10, 'U'), (11, 'D'), (16, 'U'), (17, 'U'), (18, 'D'), (19, 'D'),
        (24, 'L'), (25, 'L'), (26, 'R'), (27, 'R'), (32, 'D'), (33, 'U'), (34, 'L'), (35, 'R') };
    public const string ToSongLoaded = "wait 3\nclick Menu/Home/Play\nwait 1\nclick Menu/SongSelect/List/Item(Clone)/Play\nwait 1\nclick Menu/SongDetails/Play\nwait 1\n";
    public const string Again = "wait 2\nclick Menu/SongSelect/List/Item(Clone)/Play\nwait 1\nclick Menu/SongDetails/Play\nwait 1\n";
    public const string Play = "click Menu/SongLoaded/Play\n";

    public static string PowerUp(string p) => "click Menu/SongLoaded/PowerUp\nclick Menu/SongLoaded/Popup/" + p + "\n" + Play;

    public static int F(float beat, int lead) => (int)Math.Round(30 * beat) + lead;
    public static (int, string) Look(float beat, int lead = Lead) => (F(beat, lead), "look");

    // Key presses held `hold` frames, each `offs[i]` frames from on time (null: not pressed).
    public static IEnumerable<(int, string)> Keys(int lead, IEnumerable<(float b, char k)> notes, IList<int?> offs = null, int hold = 3)
    {
        int i = 0;
        foreach (var (b, k) in notes)
        {
            int? o = offs == null ? 0 : offs[i];
            i++;
            if (o == null) continue;
            string key = k switch { 'L' => "LeftArrow", 'R' => "RightArrow", 'U' => "UpArrow", _ => "DownArrow" };
            yield return (F(b, lead) + o.Value, "key " + key + " down");
            yield return (F(b, lead) + o.Value + hold, "key " + key + " up");
        }
    }

    // Commands for acts at frames counted from the starting click; `look` takes no frame, other commands one.
    public static string Timeline(IEnumerable<(int f, string c)> acts)
    {
        var sb = new StringBuilder();
        int f = 0;
        foreach (var (fr, c) in acts.OrderBy(a => a.f))
        {
            int n = c == "look" ? fr - f : fr - f - 1;
            if (n > 0) sb.Append("wait ").Append((n / 60.0).ToString("0.######", CultureInfo.InvariantCulture)).Append('\n');
            sb.Append(c).Append('\n');
            f = c == "look" ? Math.Max(f, fr) : Math.Max(fr, f + 1);
        }
        return sb.ToString();
    }

    // A SpriteLabel's number: its shown digits, last digit first.
    public static int Number(string look, string path) =>
        int.Parse("0" + string.Concat(look.Split('\n').Where(l => l.StartsWith(path + "/Digit")).Select(l => l[^2]).Where(char.IsDigit).Reverse()));

    public static int Score(string look) => Number(look, "Game/HUD/Score");
    public static int HeartsOn(string look) => look.Split("[heart_on]").Length - 1;
    public static bool Has(string look, string path) => look.Split('\n').Any(l => l == path || l.StartsWith(path + " "));

    public static string Achievements(ServerStandIn s, string data) =>
        string.Join(",", Account(s, data).GetProperty("achievements").EnumerateArray().Select(a => a.GetString()));

    public static float Pref(string data, string key) => float.Parse(Prefs.Get(data, key), CultureInfo.InvariantCulture);
}

public class RoundJobs
{
    [Fact]
    public void RoundJudgesKeysIntoScoreComboAndLivesThenEndsInResults()
    {
        using var s = new ServerStandIn();
        var offs = new int?[] { 0, 0, 0, 0, null, null, null, null, 0, 0, 0, 0, 0, 0, 0, 0 };
        var acts = Keys(Lead, Easy, offs).Append(Look(5.6f))
            .Append(Look(14)).Append(Look(22));
        string o = Start.Run(Paths.NewData(), s, ToSongLoaded + Play + Timeline(acts) + "wait 6\nlook\nquit\n");
        var l = Looks(o);
        Assert.Equal(4, l.Count);
        // Learn: the cues of the first section (left, right, up, down) over the red highlight.
        Assert.Contains("Game/HUD/HighlightRed", l[0]);
        Assert.Contains("CONTAINER/Note(Clone) [note_green]\nGame/HUD/Sequencer/Top/CONTAINER/Note(Clone) [note_blue]\n" +
                        "Game/HUD/Sequencer/Top/CONTAINER/Note(Clone) [note_yellow]\nGame/HUD/Sequencer/Top/CONTAINER/Note(Clone) [note_red]", l[0]);
        Assert.Equal((0, 3), (Score(l[0]), HeartsOn(l[0])));
        // Four perfect presses: 4 * 536, combo 4.
        Assert.Equal((2144, 3, 4), (Score(l[1]), HeartsOn(l[1]), Number(l[1], "Game/HUD/Combo/Number")));
        // Four notes let go: one life for the section.
        Assert.Equal((2144, 2), (Score(l[2]), HeartsOn(l[2])));
        // The end: 12 notes on time and the best combo (8) * 33.
        Assert.DoesNotContain("\nGame\n", l[3]);
        Assert.Contains("Menu/Results/Title \"NIGHT DRIVE\"", l[3]);
        Assert.Contains("Menu/Results/Score1 \"" + (12 * 536 + 8 * 33) + "\"", l[3]);
        Assert.Equal(8, Number(l[3], "Menu/Results/Combo"));
    }

    [Fact]
    public void PauseFreezesTheRound_ResumeGoesOn_RestartPlaysTheSongAgain_QuitGoesHome()
    {
        using var s = new ServerStandIn();
        const int shift = 299; // paused from frame 200 to 500
        var acts = new List<(int, string)> { (200, "click Game/HUD/Pause"), (260, "look"), (500, "click Game/PauseScreen/Popup/Resume") };
        acts.AddRange(Keys(Lead + shift, Easy.Take(4)));
        acts.Add(Look(12, Lead + shift));
        int p = F(13, Lead + shift);
        acts.AddRange(new[] { (p, "click Game/HUD/Pause"), (p + 10, "click Game/PauseScreen/Popup/Restart"), (p + 10 + F(6, LeadRetry), "look"),
            (p + 300, "click Game/HUD/Pause"), (p + 310, "click Game/PauseScreen/Popup/Quit"), (p + 450, "look") });
        string o = Start.Run(Paths.NewData(), s, ToSongLoaded + Play + Timeline(acts) + "quit\n");
        var l = Looks(o);
        Assert.Equal(4, l.Count);
        foreach (string b in new[] { "Resume", "Restart", "Quit" }) Assert.Contains("Game/PauseScreen/Popup/" + b, l[0]);
        // The first section's time went by while paused without costing a life; its notes count after Resume.
        Assert.Equal((2144, 3), (Score(l[1]), HeartsOn(l[1])));
        Assert.DoesNotContain("PauseScreen", l[1]);
        // Restart reloads and starts the same song: its first cues again, score back to 0, after the restart's ad.
        Assert.Contains("showing unityads", o);
        Assert.DoesNotContain("PauseScreen", l[2]);
        Assert.Contains("CONTAINER/Note(Clone) [note_green]\nGame/HUD/Sequencer/Top/CONTAINER/Note(Clone) [note_blue]", l[2]);
        Assert.Equal((0, 3), (Score(l[2]), HeartsOn(l[2])));
        Assert.Contains("\nMenu/Home\n", l[3]);
        Assert.DoesNotContain("\nGame\n", l[3]);
    }

    [Fact]
    public void GameOverKeepsTheBestCompletedPercentageAndAddsUpPlayTime()
    {
        using var s = new ServerStandIn();
        string data = Paths.NewData();
        // First round: one section played, then three lives lost (the fourth section); the Retry round loses them by the third.
        var first = Keys(Lead, Easy.Take(4)).Append(Look(37));
        string o = Start.Run(data, s, ToSongLoaded + Play + Timeline(first) +
            "click Menu/GameOver/Retry\nwait 16\nlook\nquit\n");
        var l = Looks(o);
        Assert.Equal(2, l.Count);
        foreach (string b in l)
        {
            Assert.Contains("Menu/GameOver/Retry", b);
            Assert.Contains("Menu/GameOver/Continue", b);
            Assert.DoesNotContain("\nGame\n", b);
        }
        // Lost at 16.3 s and 12.3 s of the 20.16 s song: the better one stays.
        Assert.InRange(Pref(data, "percentage_completed_easy_Night Drive"), 80f, 82f);
        Assert.InRange(Pref(data, "playtime"), 28f, 30f);
        Assert.Equal("1", Prefs.Get(data, "played_Night Drive"));
        // The first game over shows an ad (the pre-play call before it did not reach the ad rate).
        Assert.Contains("showing ", o[..o.IndexOf("\nMenu/GameOver\n")]);
    }

    [Fact]
    public void ResultsShowScorePercentageCoins_SaveTheBest_SubmitTheScore_CompareWithTheOpponent()
    {
        using var s = new ServerStandIn();
        string a = Paths.NewData(), b = Paths.NewData();
        string go = ToSongLoaded + Play;
        var la = Looks(Start.Run(a, s, go + Timeline(Keys(Lead, Easy)) + "wait 7\nlook\nquit\n"))[0];
        // All 16 perfect: 16 * 536 + 16 * 33 of as much: 100.00 %, 10 coins a third on easy.
        Assert.Contains("Menu/Results/Score1 \"9104\"", la);
        Assert.Equal((9104, 16, 100, 0), (Number(la, "Menu/Results/Score"), Number(la, "Menu/Results/Combo"),
            Number(la, "Menu/Results/Percentage"), Number(la, "Menu/Results/Decimals")));
        foreach (string m in new[] { "Max", "MaxCombo", "MaxPercentage" }) Assert.Contains("Menu/Results/" + m + " [max]", la);
        Assert.Contains("Menu/Results/Coins \"You earned 4 coins\"", la);
        Assert.False(Has(la, "Menu/Results/Vs"));
        // One award a screen: the first the round earns (online), not the others it also earns.
        Assert.Contains("AwardPopup/Title \"Connected\"", la);
        Assert.Equal("9104", Prefs.Get(a, "highscore_easy_Night Drive"));
        Assert.Equal("100", Prefs.Get(a, "percentage_easy_Night Drive"));
        var acc = Account(s, a);
        Assert.Equal("4", acc.GetProperty("coins").GetString());
        Assert.Contains("ACHIEVEMENT_ID_ONLINE", Achievements(s, a));
        Assert.DoesNotContain("ACHIEVEMENT_ID_FIRST_SONG", Achievements(s, a));
        string name = acc.GetProperty("username").GetString();
        Assert.Contains("\"score\":\"9104\",\"user_id\":\"" + acc.GetProperty("id").GetString() + "\"", s.Get("/interface/?action=get_scores&song=Night%20Drive"));

        // A second phone leaves out the second section (combo 8) and meets the first as its opponent; it ends
        // offline, so its score is stored and sent once back online and off the round.
        var offs = new int?[] { 0, 0, 0, 0, null, null, null, null, 0, 0, 0, 0, 0, 0, 0, 0 };
        var acts = Keys(Lead, Easy, offs).Append((F(36, Lead), "offline"));
        var lb = Looks(Start.Run(b, s, go + Timeline(acts) + "wait 7\nlook\nonline\nclick Menu/Results/Continue\nwait 2\nquit\n"))[0];
        Assert.Contains("Menu/Results/Score1 \"" + (12 * 536 + 8 * 33) + "\"", lb);
        Assert.Contains("Menu/Results/Name2 \"" + name + "\"\nMenu/Results/Score2 \"9104\"", lb);
        Assert.Contains("Menu/Results/Winner [winner]", lb);
        Assert.Equal((73, 55), (Number(lb, "Menu/Results/Percentage"), Number(lb, "Menu/Results/Decimals")));
        Assert.Contains("Menu/Results/Coins \"You earned 2 coins\"", lb);
        Assert.False(Has(lb, "Menu/Results/Max"));
        Assert.Contains("\"score\":\"6696\",\"user_id\":\"" + Account(s, b).GetProperty("id").GetString() + "\"", s.Get("/interface/?action=get_scores&song=Night%20Drive"));
    }

    [Fact]
    public void TutorialShowsItsPanelsOnTheirEventsAndReturnsHomeWithItsAward()
    {
        using var s = new SongServer();
        s.Song("Zed Manual", "title=Zed Manual\nautodownload=0", "h1");
        string data = Paths.NewData();
        float[] at = { 1, 6, 10, 14, 18, 22, 26, 29, 32, 36 };
        string[] panel = { "HowToPlay", "Text1", "Text2", "Text3", "Watch", "Repeat", "Watch", null, "Repeat", "Ready" };
        var acts = at.Select(t => ((int)(t * 60), "look")).Append((F(41, Lead) + 3, "look"));
        string o = s.Run(data, "wait 3\nclick Menu/Home/Tutorial\n" + Timeline(acts) + "wait 10\nlook\n" +
            "click Menu/Home/Play\nwait 0.3\nclick Menu/SongSelect/List/Item(Clone)/Download\nwait 2\nlook\nquit\n");
        var l = Looks(o);
        Assert.Equal(13, l.Count);
        for (int i = 0; i < at.Length; i++)
        {
            int j = i < 5 ? i : i + 1;
            var shown = l[j].Split('\n').Where(x => x.StartsWith("Game/HUD/Tutorial/")).ToArray();
            Assert.Equal(panel[i] == null ? new string[0] : new[] { "Game/HUD/Tutorial/" + panel[i] + " [tutorial_" + panel[i].ToLower() + "]" }, shown);
        }
        // The first note to repeat (down, beat 41) points the hand at its pad.
        Assert.Contains("Game/Board/Down/Hand [hand]", l[5]);
        Assert.DoesNotContain("/Hand", l[4]);
        Assert.Contains("\nMenu/Home\n", l[11]);
        Assert.DoesNotContain("\nGame\n", l[11]);
        Assert.DoesNotContain("Menu/Results", o);
        Assert.Contains("AwardPopup/Title \"Tuned In\"", l[11]);
        Assert.Contains("ACHIEVEMENT_ID_PLACEHOLDER", s.Get("/interface/?action=update_session&session_id=" + Prefs.Get(data, "session")));
        // After the tutorial a manual download runs at once.
        Assert.Contains("Menu/SongSelect/List/Item(Clone)/Play [button_play]", l[12]);
    }

    [Fact]
    public void RatePromptOnlyAfterTwentyResults_RateReportsItsAward()
    {
        using var s = new ServerStandIn();
        string data = Paths.NewData();
        string round = Timeline(Keys(LeadRetry, Easy)) + "wait 5\nlook\n";
        string c = ToSongLoaded + Play + Timeline(Keys(Lead, Easy)) + "wait 5\nlook\n" +
                   string.Concat(Enumerable.Repeat("click Menu/Results/Retry\n" + round, 19)) + "answer Rate\nwait 0.2\nlook\nquit\n";
        string o = Start.Run(data, s, c);
        var l = Looks(o);
        Assert.Equal(21, l.Count);
        Assert.All(l.Take(20), x => Assert.Contains("Menu/Results/Score1 \"9104\"", x));
        const string prompt = "Dialog: Do you like";
        Assert.Equal(1, o.Split(prompt).Length - 1);
        // Shown by the 20th results screen, after 19 without it.
        Assert.Contains(prompt, l[18]);
        Assert.Equal("20", Prefs.Get(data, "rate_count"));
        Assert.Contains("Dialog: answered Rate", l[19]);
        // Looked at before an award of this results screen (delayed 2 s) can take the popup over.
        Assert.Contains("AwardPopup/Title \"Critic\"", l[20]);
        Assert.Contains("ACHIEVEMENT_ID_RATE_PLACEHOLDER", Achievements(s, data));
    }
}
