/*
 * Checks account features end to end by driving the game with a script of commands (wait, click,
 * type, drag, answer, screen, look, quit) through Start.Run and reading back its text output. Each
 * `look` line adds one entry to the list that Looks returns. Tests then compare those entries and
 * the log lines against data files, saved prefs (Prefs.Get) and the server's account record
 * (Account). Each test builds its own ServerStandIn and fresh data folder, so no state carries
 * between tests. The one exception is the last test, which runs the game twice on one folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;
using static Start;

// Jobs 11-15, 17, 19, 23 run through the start.
public class AccountJobs
{
    /// <summary>
    /// Counts how often part occurs by splitting on it: "a,b,a" split on "a" gives three pieces, so
    /// the count is 2.
    /// </summary>
    static int Count(string text, string part) => text.Split(part).Length - 1;

    /// <summary>
    /// Returns the root element of the parsed JSON text.
    /// </summary>
    static JsonElement Json(string s) => JsonDocument.Parse(s).RootElement;

    /// <summary>
    /// Reads the account's "achievements" array as a list of strings, in server order.
    /// </summary>
    static List<string> Achievements(JsonElement account) =>
        account.GetProperty("achievements").EnumerateArray().Select(a => a.GetString()).ToList();

    /// <summary>
    /// Parses with the invariant culture, so a saved "0.5" reads as one half whatever the machine's
    /// locale is.
    /// </summary>
    static float F(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Script for one full round: it waits for the menu, starts the first listed song, takes the
    /// IMMUNITY power-up and plays for 30 seconds. Tests that append commands rely on the round
    /// having ended by then.
    /// </summary>
    const string Round = "wait 3\nclick Menu/Home/Play\nclick Menu/SongSelect/List/Item(Clone)/Play\nwait 1\nclick Menu/SongDetails/Play\n" +
                         "click Menu/SongLoaded/PowerUp\nclick Menu/SongLoaded/Popup/IMMUNITY\nwait 1\nclick Menu/SongLoaded/Play\nwait 30\n";

    [Fact]
    public void AwardReportedOncePopsUpAfterDelay_AwardsScreenListsCategoriesAndRelaysOut()
    {
        // ServerStandIn is disposed at the end of the test through using.
        using var s = new ServerStandIn();
        string data = Paths.NewData();
        // The script has eight `look` commands, matching the eight entries asserted below. The
        // first two looks, 0.05 s and 0.15 s after confirming calibration, show the award popup is
        // delayed. The calibration repeated afterwards must not bring it back.
        string o = Start.Run(data, s, "wait 3\nclick Menu/Home/Settings\nclick Menu/Settings/Calibrate\nclick Menu/Sync/Confirm\nwait 0.05\nlook\nwait 0.1\nlook\n" +
            "click AwardPopup/Close\nclick Menu/Settings/Calibrate\nclick Menu/Sync/Confirm\nwait 0.5\nlook\n" +
            "click Menu/Settings/Back\nclick Menu/Home/Awards\nwait 3\nlook\nclick Menu/Awards/List/Award(Clone)\nlook\n" +
            "click AwardPopup/Close\nscreen 1920 1080\nlook\nwait 3\nlook\n" +
            "click Menu/Awards/Back\nclick Menu/Home/Awards\nwait 0.2\nscreen 1080 1920\nwait 3\nlook\nquit\n", "--playgames", "pg7");
        var l = Looks(o);
        Assert.Equal(8, l.Count);
        // At 0.05 s after the award is earned, the popup is not showing yet.
        Assert.DoesNotContain("AwardPopup", l[0]);
        Assert.Contains("AwardPopup/Icon [ACHIEVEMENT_ID_PLACEHOLDER]\nAwardPopup/Title \"Tuned In\"\nAwardPopup/Description \"Finish the tutorial", l[1]);
        Assert.DoesNotContain("AwardPopup", l[2]);
        // The achievement is stored on the server once, even though calibration was confirmed
        // twice.
        Assert.Equal(1, Count(string.Join(",", Achievements(Account(s, data))), "ACHIEVEMENT_ID_PLACEHOLDER"));
        // Play Games is told about the achievement only once as well.
        Assert.Equal(1, Count(o, "Play Games: achievement ACHIEVEMENT_ID_PLACEHOLDER\n"));

        // Blank lines are dropped, so awards.Length is the number of awards the screen should
        // list.
        string[] awards = File.ReadAllLines(Path.Combine(Paths.Root, "Data", "awards.txt")).Where(x => x.Trim() != "").ToArray();
        // The category is the fourth ';' field. Distinct keeps first-seen order, so the headers
        // must appear in file order with no repeats.
        var categories = awards.Select(x => x.Split(';')[3].Trim()).Distinct().Select(c => "Menu/Awards/List/Header(Clone)/Label \"" + c + "\"");
        var headers = l[3].Split('\n').Where(x => x.StartsWith("Menu/Awards/List/Header(Clone)/Label"));
        Assert.Equal(categories, headers);
        // Each award row is counted by its "Award(Clone) [" prefix. Header labels use a different
        // path and are not counted.
        Assert.Equal(awards.Length, Count(l[3], "Menu/Awards/List/Award(Clone) ["));
        Assert.Contains("Menu/Awards/List/Award(Clone) [YOUR_ACHIEVEMENT_ID]", l[3]);
        // Clicking an award row opens the same popup, showing that award's details.
        Assert.Contains("AwardPopup/Title \"Tuned In\"", l[4]);
        // A new width starts the layout over: one award a frame.
        Assert.Equal(1, Count(l[5], "Menu/Awards/List/Award(Clone) ["));
        // Three seconds at the new size fill the whole list again.
        Assert.Equal(awards.Length, Count(l[6], "Menu/Awards/List/Award(Clone) ["));
        // Turned while the list fills: the layout starts over, once.
        Assert.Equal(awards.Length, Count(l[7], "Menu/Awards/List/Award(Clone) ["));
        // Headers are not duplicated by the restart, and they keep the file order.
        Assert.Equal(categories, l[7].Split('\n').Where(x => x.StartsWith("Menu/Awards/List/Header(Clone)/Label")));
    }

    [Fact]
    public void LeaderboardRowsWithRankAvatarFlag_PlayerRowMarked_PlayGamesButton()
    {
        using var s = new ServerStandIn();
        // Two other players are created directly on the server. Each gets its own session, profile
        // and Tutorial score. The scores of 900 and 500 fix their order on the board.
        foreach (var (name, score, avatar, country) in new[] { ("Zed", 900, "3", "fr"), ("Yan", 500, "5", "de") })
        {
            string sid = Json(s.Get("/interface/?action=start_session")).GetProperty("session_id").GetString();
            s.Get($"/interface/?action=update_profile&session_id={sid}&username={name}&avatar={avatar}&country={country}");
            s.Get($"/interface/?action=submit_score&session_id={sid}&song=Tutorial&score={score}&difficulty=easy");
        }
        // The game runs with an empty data folder, so the player has no saved profile.
        string o = Start.Run(Paths.NewData(), s, "wait 3\nclick Menu/Home/Leaderboards\nwait 2\nlook\nclick Menu/Leaderboards/PlayGames\nquit\n");
        // Splitting on the row marker leaves the text before the first row as piece zero, which
        // Skip(1) drops. Each remaining piece is one row.
        string[] rows = Looks(o)[0].Split("Menu/Leaderboards/List/Row(Clone)\n").Skip(1).ToArray();
        Assert.Equal(3, rows.Length);
        string R(string part) => "Menu/Leaderboards/List/Row(Clone)/" + part;
        Assert.Contains(R("Rank \"1\"\n") + R("Avatar [avatar3]\n") + R("Flag [fr]\n") + R("Name \"Zed\""), rows[0]);
        Assert.Contains(R("Rank \"2\"\n") + R("Avatar [avatar5]\n") + R("Flag [de]\n") + R("Name \"Yan\""), rows[1]);
        // The local player has no score and ranks third, showing default looks: avatar1, the us
        // flag and the name Player3.
        Assert.Contains(R("Rank \"3\"\n") + R("Avatar [avatar1]\n") + R("Flag [us]\n") + R("Name \"Player3\""), rows[2]);
        Assert.Contains(R("CapLeft [cap_normal]"), rows[0]);
        Assert.Contains(R("CapLeft [cap_normal]"), rows[1]);
        // Only the player's own row gets the cap_me and fill_me images. Other rows use cap_normal.
        Assert.Contains(R("CapLeft [cap_me]"), rows[2]);
        Assert.Contains(R("Fill [fill_me]"), rows[2]);
        Assert.Contains("Play Games: leaderboard YOUR_LEADERBOARD_ID", o);
    }

    [Fact]
    public void SettingsNicknameSlidersLanguageAnimsProfileAndSocialLinks()
    {
        using var s = new ServerStandIn();
        string a = Paths.NewData(), b = Paths.NewData();
        // First run, on folder a: it takes the name Alice and links Facebook id 1001. This leaves
        // both the name and that id owned by account a on the shared server.
        Start.Run(a, s, "wait 3\nclick Menu/Home/Settings\ntype Menu/Settings/Nickname Alice\nwait 1\nclick Menu/Settings/ConnectFacebook\nwait 1\nquit\n", "--facebook", "1001,Ann,Lee");
        // Second run, on folder b. Alice is refused as taken and Heckler for containing "heck".
        // Bobby is accepted, then Al. Only two error dialogs are allowed, so Al must not raise
        // one.
        string o = Start.Run(b, s, "wait 3\nclick Menu/Home/Settings\nwait 1\nlook\n" +
            "type Menu/Settings/Nickname Alice\nwait 1\nanswer Ok\ntype Menu/Settings/Nickname Heckler\nwait 1\nanswer Ok\n" +
            "type Menu/Settings/Nickname Bobby\nwait 1\ntype Menu/Settings/Nickname Al\nwait 1\ndrag Menu/Settings/Sound/Knob -350 0\ndrag Menu/Settings/Music/Knob -700 0\n" +
            "click Menu/Settings/Animations\nclick Menu/Settings/Language/Options/fr\n" +
            "click Menu/Settings/ConnectTwitter\nwait 1\nclick AwardPopup/Close\nclick Menu/Settings/DisconnectTwitter\nanswer No\nwait 1\n" +
            "click Menu/Settings/ConnectFacebook\nwait 1\nanswer Yes\nwait 1\nlook\nclick Menu/Settings/DisconnectFacebook\nanswer Yes\nwait 1\nquit\n",
            "--facebook", "1001,Ann,Lee", "--twitter", "77,bob");
        var l = Looks(o);
        // First look at Settings for a new account: default avatar, language, animations on,
        // country, ads not removed, and the device name.
        Assert.Contains("Menu/Settings/Avatar/Image [avatar1]\n", l[0]);
        Assert.Contains("Menu/Settings/Language/Value \"en\"\n", l[0]);
        Assert.Contains("Menu/Settings/Animations/Check [check]\n", l[0]);
        Assert.Contains("Menu/Settings/Country/Flag [us]\nMenu/Settings/Country/Name \"United States\"\n", l[0]);
        Assert.Contains("Menu/Settings/RemoveAds [button_removeads]\n", l[0]);
        Assert.DoesNotContain("Menu/Settings/AdsRemoved", l[0]);
        Assert.Contains("Menu/Settings/Device \"StandIn Phone\"\n", l[0]);

        Assert.Contains("Dialog: Error | This username is taken. [Ok]", o);
        Assert.Contains("Dialog: Error | You can't use the word [heck] [Ok]", o);
        Assert.Equal(2, Count(o, "Dialog: Error"));

        // Dragging the sound knob 350 left leaves sound at 0.5, and dragging music 700 left leaves
        // it at 0. Both are compared to two decimal places.
        Assert.Equal(0.5f, F(Prefs.Get(b, "sound")), 2);
        Assert.Equal(0f, F(Prefs.Get(b, "music")), 2);
        // Toggling animations once saves "0", and the check image disappears from the later look.
        Assert.Equal("0", Prefs.Get(b, "anims"));
        Assert.Equal("fr", Prefs.Get(b, "lang"));
        Assert.DoesNotContain("Menu/Settings/Animations/Check", l[1]);
        Assert.Contains("Menu/Settings/Language/Value \"fr\"\n", l[1]);

        // Twitter linked, its removal warned about and declined; the Facebook id of another account offers the switch.
        Assert.Contains("Dialog: Are you sure? | If you have don't have a Facebook or Twitter account connected, it will be impossible to retrieve this account on a different device, or after uninstalling. Disconnect Twitter?", o);
        // Linking id 1001 from account b finds it on account a. Answering Yes switches b over to
        // a, which is why b's saved id and username become a's below.
        Assert.Contains("Dialog: Switch accounts? | This Facebook account is tied to another user account.", o);
        // The disconnect question is answered Yes, so Facebook is logged out and the link is
        // cleared both locally and on the server.
        Assert.Contains("Disconnect Facebook? [Yes] [No]\nDialog: answered Yes", o);
        Assert.Contains("Facebook: logged out", o);
        Assert.Equal("Alice", Prefs.Get(b, "username"));
        Assert.Equal(Prefs.Get(a, "id"), Prefs.Get(b, "id"));
        // After disconnecting, the saved fb_id is the empty string, while the server record holds
        // JSON null.
        Assert.Equal("", Prefs.Get(b, "fb_id"));
        var acc = Account(s, b);
        Assert.Equal("Alice", acc.GetProperty("username").GetString());
        Assert.Equal(JsonValueKind.Null, acc.GetProperty("fb_id").ValueKind);
        // The Twitter id stayed with the account that linked it (Bobby): the server answers a new account's link with that one.
        string c = Json(s.Get("/interface/?action=start_session")).GetProperty("session_id").GetString();
        var tw = Json(s.Get("/interface/?action=connect_tw&twitter_id=77&session_id=" + c));
        Assert.Equal("Bobby", tw.GetProperty("username").GetString());
        Assert.Contains("<twitter-achievement-id>", Achievements(tw));
    }

    [Fact]
    public void AvatarPickerOffersFacebookPictureAndBuiltIns_ChoiceSaved()
    {
        using var s = new ServerStandIn();
        string data = Paths.NewData();
        // The first avatar item is picked, then, after reopening the picker, item "#4". Judging by
        // the asserts, that is the fourth item, avatar3, since the picture comes first.
        string o = Start.Run(data, s, "wait 3\nclick Menu/Home/Settings\nclick Menu/Settings/ConnectFacebook\nwait 1\nclick AwardPopup/Close\n" +
            "click Menu/Settings/Avatar\nwait 1\nlook\nclick Menu/SelectAvatar/Grid/Item(Clone)\nwait 1\nlook\n" +
            "click Menu/Settings/Avatar\nwait 1\nclick Menu/SelectAvatar/Grid/Item(Clone)#4\nwait 0.2\nlook\nclick Menu/Settings/Back\nclick Menu/Home/Leaderboards\nwait 2\nlook\nquit\n",
            "--facebook", "555,Bo,Day");
        var l = Looks(o);
        var items = l[0].Split('\n').Where(x => x.StartsWith("Menu/SelectAvatar/Grid/Item(Clone)")).ToArray();
        // The picker shows the Facebook picture first, as an item with an empty image name,
        // followed by the built-in avatars 1 to 8 in order.
        Assert.Equal(new[] { "Menu/SelectAvatar/Grid/Item(Clone) []" }.Concat(Enumerable.Range(1, 8).Select(i => "Menu/SelectAvatar/Grid/Item(Clone) [avatar" + i + "]")), items);
        // Choosing an avatar closes the picker and returns to Settings.
        Assert.Contains("Menu/Settings\n", l[1]);
        Assert.Contains("Menu/Settings/Avatar/Image []\n", l[1]);
        const string picture = "http://graph.facebook.com/555/picture?type=square&width=200&height=200";
        // The picture URL is sent escaped as the avatar value, and the picture is cached in the
        // data folder.
        Assert.Contains("&avatar=" + Uri.EscapeDataString(picture) + "&", s.Log);
        Assert.True(File.Exists(Path.Combine(data, "cachedavatar.png")));
        // A built-in avatar after the picture shows at once in Settings and on the board.
        Assert.Contains("Menu/Settings/Avatar/Image [avatar3]\n", l[2]);
        Assert.Contains("Menu/Leaderboards/List/Row(Clone)/Avatar [avatar3]\n", l[3]);
        // The built-in choice is stored as its number, both in prefs and on the server.
        Assert.Equal("3", Prefs.Get(data, "avatar"));
        Assert.Equal("3", Account(s, data).GetProperty("avatar").GetString());
    }

    [Fact]
    public void CountryPickerListsCountriesWithFlags_ChoiceSaved()
    {
        using var s = new ServerStandIn();
        string data = Paths.NewData();
        string o = Start.Run(data, s, "wait 3\nclick Menu/Home/Settings\nclick Menu/Settings/Country\nlook\nclick Menu/SelectCountry/List/Item(Clone)\nwait 1\nlook\nquit\n");
        var l = Looks(o);
        // Fields are the flag code and then the name. Rows sort by name in the current culture,
        // except the "++" entry, which is given a key that sorts it last.
        var countries = File.ReadAllLines(Path.Combine(Paths.Root, "Data", "countries.txt")).Where(x => x.Trim() != "").Select(x => x.Split(';'))
            .OrderBy(c => c[0] == "++" ? "zzzzz" : c[1], StringComparer.CurrentCulture)
            .Select(c => "Menu/SelectCountry/List/Item(Clone)/Flag [" + c[0] + "]\nMenu/SelectCountry/List/Item(Clone)/Name \"" + c[1] + "\"").ToArray();
        Assert.Equal("Rest of the world", countries[^1].Split('"')[1]);
        // Each pair of country rows must be separated by an item button line, in exactly this
        // order.
        Assert.Contains(string.Join("\nMenu/SelectCountry/List/Item(Clone) [button_item]\n", countries), l[0]);
        string first = countries[0].Split('[', ']')[1];
        // Picking the first listed country updates Settings, prefs and the server, and earns the
        // Home Country award.
        Assert.Contains("Menu/Settings/Country/Flag [" + first + "]\nMenu/Settings/Country/Name \"" + countries[0].Split('"')[1] + "\"", l[1]);
        Assert.Equal(first, Prefs.Get(data, "country"));
        Assert.Equal(first, Account(s, data).GetProperty("country").GetString());
        Assert.Contains("AwardPopup/Title \"Home Country\"", l[1]);
    }

    [Fact]
    public void ShopWarnsWithoutLinkedAccount_BillingUnpaidGrantsNothing_AdOfferShown_Restore()
    {
        // The account starts with 40 coins, the number given to ServerStandIn, and still has them
        // after the failed purchases.
        using var s = new ServerStandIn(40);
        string data = Paths.NewData();
        // The shop is tried before any social link and again after linking Twitter. Only the first
        // attempt shows the warning and is kept from reaching billing.
        string o = Start.Run(data, s, "wait 3\nclick Menu/Home/Shop\nclick Menu/Shop/Basic\nanswer Ok\nclick Menu/Shop/Back\n" +
            "click Menu/Home/Settings\nclick Menu/Settings/ConnectTwitter\nwait 1\nclick AwardPopup/Close\nclick Menu/Settings/RemoveAds\n" +
            "click Menu/Shop/Ads/RemoveAdsForever\nclick Menu/Shop/Standard\nwait 1\nlook\nclick Menu/Shop/Restore\nquit\n", "--twitter", "88,shopper");
        Assert.Equal(1, Count(o, "Dialog: Warning | Before making a purchase, Please link your account to Facebook or Twitter in settings."));
        Assert.DoesNotContain("IAB: purchase coins_basic", o);
        int warned = o.IndexOf("Dialog: Warning");
        // The remove-ads purchase reaches billing only after the warning, once an account is
        // linked.
        Assert.True(o.IndexOf("IAB: purchase db_remove_ads_permanently") > warned);
        Assert.Contains("IAB: purchase coins_standard", o);
        // Both purchases sent to billing report failure. Nothing is granted, so coins and the ads
        // flag are unchanged.
        Assert.Equal(2, Count(o, "IAB Purchase failed"));
        string shop = Looks(o)[0];
        Assert.Contains("Menu/Shop/Ads/RemoveAdsForever [button_removeadsforever]", shop);
        // The coin display for 40, as rendered digit objects.
        Assert.Contains("Menu/Shop/Coins/Amount/Digit [0]\nMenu/Shop/Coins/Amount/Digit(Clone) [4]", shop);
        var acc = Account(s, data);
        Assert.Equal("40", acc.GetProperty("coins").GetString());
        Assert.Equal("0", acc.GetProperty("ads_disabled_permanently").GetString());
        Assert.Equal("0", Prefs.Get(data, "ads_disabled_permanently"));
        // Restore asks billing for the inventory again (once at launch, once now).
        Assert.Equal(2, Count(o, "IAB Inventory"));
        // The second inventory query comes after both failures, so it is the one Restore triggers.
        Assert.True(o.LastIndexOf("IAB Inventory") > o.LastIndexOf("IAB Purchase failed"));
    }

    [Fact]
    public void SharingCarriesTheRoundText_ShareCountDrivesAwards()
    {
        using var s = new ServerStandIn(100);
        string data = Paths.NewData();
        // After the round, one share goes to Twitter, then 24 Facebook share clicks follow, which
        // gives the share count of 25 checked below.
        string o = Start.Run(data, s, Round + "wait 5\nclick AwardPopup/Close\nwait 0.2\nlook\nclick Menu/Results/ShareTwitter\nwait 0.2\nlook\n" +
            string.Concat(Enumerable.Repeat("click Menu/Results/ShareFacebook\n", 24)) + "wait 0.5\nlook\nquit\n");
        var l = Looks(o);
        Assert.Contains("Menu/Results\n", l[0]);
        // The score is captured from the Twitter text (group 1) to check that the Facebook URLs
        // carry the same number. The screenshot folder is captured as group 2.
        var tw = System.Text.RegularExpressions.Regex.Match(o, @"putExtra\(android.intent.extra.TEXT, I just played Night Drive Easy on #\w+ and scored (\d+) http://www.rhythmgame.example/download\) putExtra\(android.intent.extra.STREAM, android.net.Uri.parse\(file://(.*)/Screenshot.png\)\)");
        Assert.True(tw.Success);
        Assert.Contains("startActivity android.content.Intent setAction(android.intent.action.SEND) setPackage(com.twitter.android)", o);
        Assert.Equal(Path.GetFullPath(data), tw.Groups[2].Value);
        Assert.True(File.Exists(Path.Combine(data, "Screenshot.png")));
        // Every Facebook click opens its own feed dialog URL, so there are 24 matches, each with
        // the caption form-encoded (spaces as +, # as %23).
        Assert.Equal(24, System.Text.RegularExpressions.Regex.Matches(o, @"OpenURL https://www\.facebook\.com/dialog/feed\?app_id=YOUR_FACEBOOK_APP_ID&display=popup&caption=I\+just\+played\+Night\+Drive\+Easy\+on\+%23\w+\+and\+scored\+" +
            tw.Groups[1].Value + @"&link=http%3A%2F%2Fwww\.rhythmgame\.example%2Fdownload&redirect_uri=https://www\.facebook\.com").Count);
        // The first share brings the Rookie award. By the twenty-fifth share Star has appeared,
        // and Expert has not.
        Assert.Contains("AwardPopup/Title \"Social Rookie\"", l[1]);
        Assert.Contains("AwardPopup/Title \"Social Star\"", l[2]);
        Assert.Equal("25", Prefs.Get(data, "share_count"));
        var got = Achievements(Account(s, data));
        Assert.Contains("ACHIEVEMENT_SOCIAL_MEDIA_ROOKIE_ID", got);
        Assert.Contains("ACHIEVEMENT_SOCIAL_MEDIA_STAR_ID", got);
        Assert.DoesNotContain("ACHIEVEMENT_SOCIAL_MEDIA_EXPERT_ID", got);
    }

    [Fact]
    public void ValueChangedBehindObscuredPrefsReadsAsDefault()
    {
        using var s = new ServerStandIn();
        string data = Paths.NewData();
        // Sets the language to de and turns animations off, so both values are in playerprefs.txt
        // before it is edited.
        Start.Run(data, s, "wait 3\nclick Menu/Home/Settings\nclick Menu/Settings/Language/Options/de\nclick Menu/Settings/Animations\nquit\n");
        Assert.Equal("de", Prefs.Get(data, "lang"));
        string f = Path.Combine(data, "playerprefs.txt");
        // Rewrites the raw tab-separated lang entry from de to ja. If that exact text were
        // missing, nothing would change and lang would still read de, failing the check below.
        File.WriteAllText(f, File.ReadAllText(f).Replace("\tlang\tde\n", "\tlang\tja\n"));
        string o = Start.Run(data, s, "wait 3\nclick Menu/Home/Settings\nlook\nquit\n");
        string st = Looks(o)[0];
        // The edited value reads back as the default "en". The animations value, left untouched,
        // still reads as off.
        Assert.Contains("Menu/Settings/Language/Value \"en\"", st);
        Assert.DoesNotContain("Menu/Settings/Animations/Check", st);
    }
}
