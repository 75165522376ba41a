using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using static Start;
using static RoundKit;

public class RoundRules
{
    /// <summary>
    /// Writes the text, encrypted, as "&lt;name&gt; - Easy.ditto" under Songs/&lt;name&gt; and
    /// returns the name, so a call can be passed where the song name is wanted.
    /// </summary>
    static string Chart(string data, string name, string text)
    {
        Directory.CreateDirectory(Path.Combine(data, "Songs", name));
        File.WriteAllText(Path.Combine(data, "Songs", name, name + " - Easy.ditto"), Encryption.Encrypt(text));
        return name;
    }

    [Fact]
    public void Sequencer_TimesEventsAcrossBpmChanges_PutsDoAfterAWait()
    {
        string data = Paths.NewData();
        Host.Setup(data, "", "");
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // The chart's dots read as decimal points on a phone whose language writes decimal commas.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            // Learn 4-8 at 120 bpm (left tap, down held a beat); 8-12 has no notes (a Wait) at 60 bpm, so its Do
            // comes after it at 12; Learn 16-20 at 240 bpm with its Do right after.
            var song = new Song(Chart(data, "Seq", "Seq\n0,Bpm,120\n4,On,61\n5,On,67\n5.5,Off,67\n6,On,65\n7,Off,65\n8,Off,61\n8,Bpm,60\n" +
                "8,On,61\n12,Off,61\n16,Bpm,240\n16,On,61\n17,On,71\n17.25,Off,71\n20,Off,61\n"), "Seq", "h", true);
            var got = new List<string>();
            float now = 0;
            // Records each event's type, beat, time, length in seconds and next event. "late" is
            // added when it fires a frame or more after its time, and no expected entry has it.
            var seq = new Sequencer(song, e => got.Add(FormattableString.Invariant(
                $"{e.type} {e.beat} {e.time} {e.lengthTime} {e.nextEvent?.type}{e.nextEvent?.beat}") + (now - e.time < 1 / 60f ? "" : " late")));
            var beats = new List<float>();
            for (int f = 0; f <= 60 * 14; f++)
            {
                now = f / 60f;
                seq.Run(now);
                // Frames 180, 360 and 750 are 3, 6 and 12.5 s. That is beat 6 at 120 bpm, beat 10
                // two seconds into the 60 bpm part, and beat 18 half a second into the 240 bpm
                // part.
                if (f == 180 || f == 360 || f == 750) beats.Add(seq.currentBeat);
            }
            // Each Do repeats its Learn shifted by the section: LearnLeft at 5 becomes DoLeft at
            // 13. Lengths follow the tempo, so the down note held a beat lasts 0.5 s learnt and 1
            // s in its Do.
            Assert.Equal(new[] {
                "Learn 4 2 2 Wait8", "LearnLeft 5 2.5 0.25 ", "LearnLeftDone 5.5 2.75 0 ", "LearnDown 6 3 0.5 ", "LearnDownDone 7 3.5 0 ",
                "Wait 8 4 4 Do12", "Do 12 8 4 Learn16", "DoLeft 13 9 0.5 ", "DoLeftDone 13.5 9.5 0 ", "DoDown 14 10 1 ", "DoDownDone 15 11 0 ",
                "Learn 16 12 1 Do20", "LearnUp 17 12.25 0.0625 ", "LearnUpDone 17.25 12.3125 0 ", "Do 20 13 1 ", "DoUp 21 13.25 0.0625 ", "DoUpDone 21.25 13.3125 0 " }, got);
            Assert.Equal(new[] { 6f, 10f, 18f }, beats.Select(b => (float)Math.Round(b, 3)));
        }
        finally { Host.TearDown(); System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void RatePrompt_On20th50th150th250thResults_NeverStopsItForGood()
    {
        Host.Setup(Paths.NewData(), "", "");
        try
        {
            EtceteraAndroid.dialogs.Clear();
            var shown = new List<int>();
            for (int i = 1; i <= 260; i++) if (DialogWrapper.ShowRate()) shown.Add(i);
            Assert.Equal(new[] { 20, 50, 150, 250 }, shown);
            Assert.Equal(4, EtceteraAndroid.dialogs.Count(d => d.review));
            // Answering Never sets rate_count to -1, after which none of 400 further calls opens
            // the prompt.
            EtceteraAndroid.Answer("Never");
            Assert.Equal(-1, ObscuredPrefs.GetInt("rate_count", 0));
            for (int i = 0; i < 400; i++) Assert.False(DialogWrapper.ShowRate());
            Assert.Equal(3, EtceteraAndroid.dialogs.Count);
        }
        finally { Host.TearDown(); }
    }

    [Fact]
    public void CorruptedChart_IsReported_TheRoundStillEndsInResults()
    {
        using var s = new ServerStandIn();
        string data = Paths.NewData();
        Start.Run(data, s, "wait 3\nquit\n");
        // Night Drive's chart is overwritten with one whose first line names another song. The run
        // reports the data as corrupted, logs no exception and still ends in results with 0.
        Chart(data, "Night Drive", "Other Song\n0,Bpm,120\n4,On,61\n4,On,67\n4.25,Off,67\n8,Off,61\n");
        string o = Start.Run(data, s, ToSongLoaded + Play + "wait 24\nlook\nquit\n");
        Assert.Contains("Dialog: Error | Data is corrupted [Ok]", o);
        Assert.DoesNotContain("Exception", o);
        Assert.Contains("Menu/Results/Score1 \"0\"", Looks(o).Single());
    }

    [Fact]
    public void Tiers_ScoreByDistance_TooFarOrUnpressedCostsOneLifeASection()
    {
        using var s = new ServerStandIn();
        // On time, 40 ms early, 43 ms late, 57 ms early, 77 ms late, 123 ms early, 260 ms late, not pressed;
        // on time, 410 ms early (beyond the 350 ms window), then on time.
        var offs = new int?[] { 0, -3, 2, -4, 4, -8, 15, null, 0, -25, 0, 0, 0, 0, 0, 0 };
        float[] at = { 8.8f, 9.8f, 10.8f, 11.8f, 16.8f, 17.8f, 19.5f, 21f, 25.9f };
        var acts = Keys(Lead, Easy, offs).Concat(at.Select(b => Look(b)));
        var l = Looks(Start.Run(Paths.NewData(), s, ToSongLoaded + Play + Timeline(acts) + "wait 8\nlook\nquit\n"));
        Assert.Equal(10, l.Count);
        // The unpressed note pays nothing and costs the second section one life; the 410 ms press
        // costs the third another, so hearts go 3, 2, 1. The nine gains sum to 3184, and the six
        // remaining on-time notes add 3216 for 6400.
        int[] gain = { 536, 495, 462, 396, 330, 264, 165, 0, 536 };
        int[] hearts = { 3, 3, 3, 3, 3, 3, 3, 2, 1 };
        for (int i = 0, sum = 0; i < at.Length; i++)
        {
            sum += gain[i];
            Assert.Equal((sum, hearts[i]), (Score(l[i]), HeartsOn(l[i])));
        }
        Assert.Equal(6, Number(l[5], "Game/HUD/Combo/Number"));
        // The best combo is the 7 before the first miss: 6400 + 7 * 33.
        Assert.Contains("Menu/Results/Score1 \"6631\"", l[9]);
        Assert.Equal(7, Number(l[9], "Menu/Results/Combo"));
    }

    [Fact]
    public void Hard_HoldCheckpointsPaidUntilRelease_CoinsHalved()
    {
        using var s = new ServerStandIn();
        (float, char)[] hard = { (8, 'L'), (8.5f, 'R'), (9, 'U'), (10, 'D'), (10.5f, 'L'), (11, 'R'), (16, 'U'), (16.5f, 'U'), (17, 'D'), (17.5f, 'D'), (18, 'L'),
            (19, 'R'), (24, 'L'), (25, 'R'), (25.5f, 'L'), (26, 'U'), (26.5f, 'D'), (27, 'U'), (34, 'U'), (34.5f, 'L'), (35, 'R') };
        // The down note at 32 lasts 2 beats (8 checkpoints); it is let go after one.
        var acts = Keys(Lead, hard).Concat(Keys(Lead, new[] { (32f, 'D') }, null, 30))
            .Append(Look(29)).Append(Look(31)).Append(Look(33.9f));
        string go = "wait 3\nclick Menu/Home/Play\nwait 1\nclick Menu/SongSelect/List/Item(Clone)/Hard\nwait 0.5\nclick Menu/SongSelect/List/Item(Clone)/Play\n" +
                    "wait 1\nclick Menu/SongDetails/Play\nwait 1\n" + Play;
        var l = Looks(Start.Run(Paths.NewData(), s, go + Timeline(acts) + "wait 8\nlook\nquit\n"));
        Assert.Equal(4, l.Count);
        // The hold shown while it is learnt, on its own button only.
        Assert.Contains("Game/Board/Down/Hold [hold]\nGame/Board/Down/Hold/Pointer [hold_pointer]", l[0]);
        Assert.DoesNotContain("Left/Hold", l[0]);
        Assert.Equal(18 * 536, Score(l[1]));
        // Each checkpoint pays 4 * 33. The full total 13574 is 22 * 536 + 22 * 33 + 8 * 132, and
        // the four missed checkpoints take 528 off it, leaving 13046.
        Assert.Equal(19 * 536 + 4 * 4 * 33, Score(l[2]));
        // 22 notes and 4 of 8 checkpoints, combo 22: 13046 of 13574, 96.1 %: 9 coins, 5 on hard.
        Assert.Contains("Menu/Results/Hard [label_hard]", l[3]);
        Assert.Contains("Menu/Results/Score1 \"13046\"", l[3]);
        Assert.Contains("Menu/Results/Coins \"You earned 5 coins\"", l[3]);
    }

    [Fact]
    public void Results_CoinsByPercentageTier_ThirdedOnEasyRoundedUp_NoneUnderHalf_BestKept()
    {
        using var s = new ServerStandIn();
        string data = Paths.NewData();
        var sections13 = new int?[] { 0, 0, 0, 0, null, null, null, null, 0, 0, 0, 0, null, null, null, null };
        // Each act is shifted by the round's lead, so Lead + 2 presses every key 2 frames late and
        // Lead + 5 five frames late. The look at beat 48 falls after the song, on the results
        // screen.
        string Round(int lead, IList<int?> offs) => Play + Timeline(Keys(lead, Easy, offs).Append(Look(48, lead)));
        string c = ToSongLoaded + Round(Lead + 2, null) + "click Menu/Results/Continue\n" + Again + Round(Lead + 5, null) +
                   "click Menu/Results/Continue\n" + Again + Round(Lead, sections13) + "quit\n";
        var l = Looks(Start.Run(data, s, c));
        Assert.Equal(3, l.Count);
        // 43 ms late each: 7920 of 9104, 87.0 %: 6 coins, 2 on easy; 93 ms late: 4752, 52.2 %: 1 coin, still 1 on easy;
        // half the notes: 4420, 48.5 %: none.
        Assert.Contains("Menu/Results/Score1 \"7920\"", l[0]);
        Assert.Contains("Menu/Results/Coins \"You earned 2 coins\"", l[0]);
        Assert.Contains("Menu/Results/Score1 \"4752\"", l[1]);
        Assert.Contains("Menu/Results/Coins \"You earned 1 coins\"", l[1]);
        Assert.Contains("Menu/Results/Score1 \"4420\"", l[2]);
        Assert.Contains("Menu/Results/Coins \"\"", l[2]);
        // Coins add up over the rounds (2 + 1 + 0), while the stored highscore and percentage stay
        // those of the first, best round.
        Assert.Equal("3", Account(s, data).GetProperty("coins").GetString());
        Assert.Equal("7920", Prefs.Get(data, "highscore_easy_Night Drive"));
        Assert.InRange(Pref(data, "percentage_easy_Night Drive"), 86.99f, 87f);
    }

    [Fact]
    public void PowerUps_Redeemer_Enhancement_EndlessCombo_Life_Immunity()
    {
        using var s = new ServerStandIn(300);
        string data = Paths.NewData();
        const int L = LeadPowerUp;
        (int, string)[] Quit(float beat) => new[] { (F(beat, L), "click Game/HUD/Pause"), (F(beat, L) + 5, "click Game/PauseScreen/Popup/Quit") };
        string Round(string p, IEnumerable<(int, string)> acts) => ToSongLoaded + PowerUp(p) + Timeline(acts) + "wait 1.5\n";
        var first = new int?[] { 0, 0, 0, 0, null, null, null, null, 0, 0, 0, 0, null, null, null, null };
        string c =
            // Redeemer: notes let go still pay as 60 ms ones (396); the life is lost.
            Round("REDEEMER", Quit(13).Append(Look(12.6f, L))) +
            // Enhancement: on time, 60, 77 and 110 ms late pay a tier better: 536, 462, 396, 330.
            Round("ENHANCEMENT", Keys(L, Easy.Take(4), new int?[] { 0, 3, 4, 6 }).Append(Look(12.6f, L)).Concat(Quit(13))) +
            // Endless combo: the combo goes on past the missed section.
            Round("ENDLESS_COMBO", Keys(L, Easy, first).Append(Look(28, L)).Concat(Quit(28.5f))) +
            // Life: four hearts, still playing after three lives lost, over at the fourth.
            Round("LIFE", new[] { Look(2, L), Look(30, L), Look(37, L) }) + "click Menu/GameOver/Continue\nwait 1\nclick Menu/SongSelect/Back\n" +
            // Immunity: nothing pressed, no life lost, the song ends in Results.
            Round("IMMUNITY", new[] { Look(36, L) }) + "wait 3\nlook\nquit\n";
        var l = Looks(Start.Run(data, s, c));
        Assert.Equal(8, l.Count);
        // No key is pressed in the Redeemer round, yet the first section's four notes still pay,
        // and the section costs one life.
        Assert.Equal((4 * 396, 2), (Score(l[0]), HeartsOn(l[0])));
        Assert.Equal((536 + 462 + 396 + 330, 3), (Score(l[1]), HeartsOn(l[1])));
        // Sections one and three are pressed: eight on-time notes, one life lost for the second
        // section, and a combo of 8 that the missed section did not break.
        Assert.Equal((8 * 536, 2, 8), (Score(l[2]), HeartsOn(l[2]), Number(l[2], "Game/HUD/Combo/Number")));
        // The Life round's looks at beats 2, 30 and 37 show four hearts, then one heart left while
        // still in the game, then the game-over screen.
        Assert.Equal(4, HeartsOn(l[3]));
        Assert.Contains("Game/HUD/Hearts/Heart4 [heart_on]", l[3]);
        Assert.Equal(1, HeartsOn(l[4]));
        Assert.Contains("\nGame\n", l[4]);
        Assert.Contains("\nMenu/GameOver\n", l[5]);
        Assert.Equal((0, 3), (Score(l[6]), HeartsOn(l[6])));
        Assert.Contains("Menu/Results/Score1 \"0\"", l[7]);
        Assert.Equal("15", Account(s, data).GetProperty("coins").GetString());
    }

    [Fact]
    public void GameOver_PlayTimeAwardOnlyPastTenMinutes()
    {
        using var s = new ServerStandIn();
        string data = Paths.NewData();
        string over = ToSongLoaded + Play + "wait 16\nlook\nclick Menu/GameOver/Continue\nwait 1\nclick Menu/SongSelect/Back\n";
        // A 12 s round, fifteen 42 s tutorials, another 12 s round.
        string c = over + string.Concat(Enumerable.Repeat("click Menu/Home/Tutorial\nwait 45\n", 15)) + over + "wait 1\nquit\n";
        var l = Looks(Start.Run(data, s, c));
        Assert.Equal(2, l.Count);
        Assert.Contains("\nMenu/GameOver\n", l[0]);
        Assert.DoesNotContain("Never Give Up", l[0]);
        Assert.Contains("\nMenu/GameOver\n", l[1]);
        Assert.Contains("AwardPopup/Title \"Never Give Up\"", l[1]);
        Assert.InRange(Pref(data, "playtime"), 600f, 700f);
        Assert.Contains("ACHIEVEMENT_ID_PLAYTIME_PLACEHOLDER", Achievements(s, data));
    }
}
