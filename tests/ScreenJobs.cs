using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Jobs 16, 18, 22, 24 and 25 run from the start.
public class ScreenJobs
{
    // What was printed before the first look, then each look with what was printed after it.
    static string[] Looks(string o) => o.Split("Cameras\nCameras/Main Camera\n");

    static int Count(string s, string pattern) => Regex.Matches(s, pattern).Count;

    static float F(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

    static string Value(string look, string path) => Regex.Match(look, Regex.Escape(path) + " \"([^\"]*)\"").Groups[1].Value;

    [Fact]
    public void Calibration_LightsSlidersTapsResetConfirmAndUndo()
    {
        using var s = new ServerStandIn();
        string data = Paths.NewData();
        string o = Start.Run(data, s, "wait 3\nclick Menu/Home/Settings\nclick Menu/Settings/Calibrate\nwait 0.1\nlook\n" +
            "drag Menu/Sync/AudioOffset/Knob 100 0\ndrag Menu/Sync/DisplayOffset/Knob -100 0\nwait 0.1\nlook\nclick Menu/Sync/Reset\nwait 0.1\nlook\n" +
            "drag Menu/Sync/AudioOffset/Knob 100 0\nclick Menu/Sync/Start\nwait 1\n" + string.Concat(Enumerable.Repeat("wait 0.06\nlook\n", 16)) +
            "click Menu/Sync/Tap\nwait 0.46\nclick Menu/Sync/Tap\nwait 0.46\nclick Menu/Sync/Tap\nwait 0.1\nlook\nclick Menu/Sync/Confirm\nwait 1\nlook\n" +
            "click Menu/Settings/Calibrate\nwait 0.1\nlook\ndrag Menu/Sync/AudioOffset/Knob -200 0\nwait 0.1\nlook\nclick Menu/Sync/Back\nclick Menu/Settings/Calibrate\nwait 0.1\nlook\nquit\n");
        var l = Looks(o);
        Assert.Equal(25, l.Length);
        // The device's offsets from the server; a 100 px drag is 1 of the 7 units of the track, a seventh of 0.5 s.
        Assert.Equal(("0.12", "0.03"), (Value(l[1], "Menu/Sync/AudioValue"), Value(l[1], "Menu/Sync/DisplayValue")));
        Assert.Equal(("0.191", "-0.041"), (Value(l[2], "Menu/Sync/AudioValue"), Value(l[2], "Menu/Sync/DisplayValue")));
        Assert.Equal(("0.12", "0.03"), (Value(l[3], "Menu/Sync/AudioValue"), Value(l[3], "Menu/Sync/DisplayValue")));
        // The song plays; the lights take turns on the beats, never both on.
        var lights = l.Skip(4).Take(16).Select(x => (x.Contains("Light1 [light_on]"), x.Contains("Light2 [light_on]"))).ToArray();
        Assert.Contains((true, false), lights);
        Assert.Contains((false, true), lights);
        Assert.DoesNotContain((true, true), lights);
        Assert.Contains("Menu/Sync/Light1 [light_off]\nMenu/Sync/Light2 [light_off]", string.Concat(l.Skip(4).Take(16)));
        // The taps' mean is shown, kept by Confirm, which goes back to Settings with its award.
        string tapped = Value(l[20], "Menu/Sync/DisplayValue");
        Assert.NotEqual("0.03", tapped);
        Assert.Contains("\nMenu/Settings\n", l[21]);
        Assert.Contains("AwardPopup/Title \"Tuned In\"", l[21]);
        Assert.Contains("\"ACHIEVEMENT_ID_PLACEHOLDER\"", s.Get("/interface/?action=update_session&session_id=" + Prefs.Get(data, "session")));
        Assert.Equal(("0.191", tapped), (Value(l[22], "Menu/Sync/AudioValue"), Value(l[22], "Menu/Sync/DisplayValue")));
        // Leaving without Confirm undoes the slider.
        Assert.Equal("0.049", Value(l[23], "Menu/Sync/AudioValue"));
        Assert.Equal(("0.191", tapped), (Value(l[24], "Menu/Sync/AudioValue"), Value(l[24], "Menu/Sync/DisplayValue")));
        Assert.Equal(0.1914f, F(Prefs.Get(data, "audio_offset")), 3);
        Assert.Equal(F(tapped), F(Prefs.Get(data, "display_offset")), 3);
    }

    [Fact]
    public void InterstitialAds_ServerMediationSaved_EveryThirdCall_RestartUsesUnityAds()
    {
        using var s = new ServerStandIn();
        string data = Paths.NewData();
        string visit = "click Menu/SongDetails/Play\nwait 1\nlook\n";
        string o = Start.Run(data, s, "wait 3\nclick Menu/Home/Play\nwait 0.5\nclick Menu/SongSelect/List/Item(Clone)/Play\nwait 0.5\n" +
            string.Concat(Enumerable.Repeat(visit + "click Menu/SongLoaded/Back\nwait 0.5\n", 3)) + visit +
            "click Menu/SongLoaded/Play\nwait 2\nclick Game/HUD/Pause\nwait 0.5\nclick Game/PauseScreen/Popup/Restart\nwait 2\nquit\n");
        var l = Looks(o);
        Assert.Equal(5, l.Length);
        const string shown = "\nshowing (applovin|unityads|admob|inmobi)\n(AppLovin|Unity Ads|AdMob|InMobi): showing";
        // The pre-play screen asks for an ad each time; with the rate of 3 the second ask shows one, then every third.
        Assert.Equal(new[] { 0, 1, 0, 0 }, l.Take(4).Select(x => Count(x, shown)));
        Assert.Contains("AwardPopup/Title \"Commercial Break\"", l[2]);
        Assert.Contains("\nshowing unityads\nUnity Ads: showing defaultVideoAndPictureZone\n", l[4]);
        Assert.Equal(1, Count(l[4], shown));
        Assert.Equal(s.Get("/interface/mediation_android.txt").Replace("\n", "\\n"), Prefs.Get(data, "ad_networks_mediation"));
    }

    [Fact]
    public void ScreenSize_CamerasRefit_OrientationSwaps_RoundKeepsItsOrientation()
    {
        using var s = new ServerStandIn();
        string o = Start.Run(Paths.NewData(), s, "wait 3\nlook\nscreen 1920 1080\nlook\nclick Menu/Home/Settings\nclick Menu/Settings/Calibrate\n" +
            "screen 800 480\ndrag Menu/Sync/AudioOffset/Knob -100 0\nscreen 480 800\ndrag Menu/Sync/DisplayOffset/Knob 100 0\nwait 0.1\nlook\n" +
            "click Menu/Sync/Back\nclick Menu/Settings/Back\nclick Menu/Home/Tutorial\nwait 2\nscreen 800 480\nwait 1\nlook\n" +
            "click Game/HUD/Pause\nwait 0.5\nclick Game/PauseScreen/Popup/Quit\nwait 2\nlook\nquit\n");
        var l = Looks(o);
        Assert.Equal(6, l.Length);
        const string portrait = "Menu/Home/BgPortrait [bg_portrait]\nMenu/Home/BgLandscape\n", landscape = "Menu/Home/BgPortrait\nMenu/Home/BgLandscape [bg_landscape]\n";
        Assert.Contains(portrait, l[1]);
        Assert.Contains("Menu/Home/Logo\nMenu/Home/Logo/Portrait [logo_portrait]\nMenu/Home/Play", l[1]);
        Assert.Contains(landscape, l[2]);
        Assert.Contains("Menu/Home/Logo\nMenu/Home/Logo/Landscape [logo_landscape]\nMenu/Home/Play", l[2]);
        // On 800x480 and 480x800 the cameras show 0.02 world units a pixel (0.01 at 1080x1920): 100 px are 2 of the 7 units of a track.
        Assert.Equal(("-0.023", "0.173"), (Value(l[3], "Menu/Sync/AudioValue"), Value(l[3], "Menu/Sync/DisplayValue")));
        // The round started in portrait stays so; the pause lets the phone turn the screen.
        Assert.Equal(1, Count(o, "Host: screen stays"));
        Assert.Contains("Host: screen stays 480x800, orientation locked", l[3]);
        Assert.Contains("\nGame/HUD/Pause", l[4]);
        Assert.Contains(landscape, l[5]);
    }

    [Fact]
    public void TwitterTestScreen_EightButtonsReachTwitter_EscapeQuits()
    {
        using var s = new ServerStandIn();
        string o = Start.Run(Paths.NewData(), s, "wait 2\ngui Post Message\\n(Without Link)\ngui Post Message\\n(With Link)\ngui Post ScreenShot\ngui Follow User\n" +
            "gui Is User Logged In?\ngui Login\ngui Is User Logged In?\ngui Logout\ngui Is User Logged In?\ngui Post Image\nwait 0.5\n" +
            "key Escape down\nlook\nquit\n", "--twitter-test", "--twitter", "42,tweeter");
        Assert.Matches("Twitter: post \"This is a test message. \\(TEST MSGID: [0-9.]+\\)\"\n", o);
        Assert.Matches("Twitter: post \"Cool unity3d plugins here. \\(TEST MSGID: [0-9.]+\\)\" http://www.neatplug.com\n", o);
        Assert.Contains("Twitter: post screenshot \"ScreenShot Description\"\nTwitter: follow neatplug\n" +
            "TwitterSNS.Instance().IsUserLoggedIn(): False\nTwitterSNS.Instance().IsUserLoggedIn(): True\nTwitterSNS.Instance().IsUserLoggedIn(): False\n", o);
        // The image comes from the web (here the server stand-in).
        int png = new System.Net.Http.HttpClient().GetByteArrayAsync(s.Url + "/img/neatplug-app-icon.png").GetAwaiter().GetResult().Length;
        Assert.Contains("\nTwitter: post image (" + png + " bytes) \"Image description\"\nApplication.Quit", o);
        Assert.DoesNotContain("Cameras/Main Camera", o);
    }

    [Fact]
    public void SceneWidgets_Coins_WrappedAndCutTexts_Dropdown_ImmersiveMode()
    {
        using var s = new ServerStandIn(150);
        string o = Start.Run(Paths.NewData(), s, "wait 3\nlook\nclick Menu/Home/Awards\nwait 0.5\nclick Menu/Awards/List/Award(Clone)\nwait 1\nlook\n" +
            "click AwardPopup/Close\nclick Menu/Awards/Back\nclick Menu/Home/Settings\nwait 0.1\nlook\nclick Menu/Settings/Language\nwait 0.1\nlook\n" +
            "type Menu/Settings/Nickname MaximilianLongname\nwait 1\nclick Menu/Settings/Back\nclick Menu/Home/Play\nwait 0.5\n" +
            "click Menu/SongSelect/List/Item(Clone)/Play\nwait 0.5\nclick Menu/SongDetails/Play\nwait 1\nlook\nquit\n");
        var l = Looks(o);
        Assert.Equal(6, l.Length);
        Assert.Contains("ImmersiveMode: on\n", l[0]);
        // The coins widget follows the account's coins (digits from the last).
        Assert.Contains("Menu/Home/Coins/Amount/Digit [0]\nMenu/Home/Coins/Amount/Digit(Clone) [5]\nMenu/Home/Coins/Amount/Digit(Clone) [1]\nMenu/Home/Coins/Icon", l[1]);
        // SmartTextMesh wraps between words at its width (24 characters here).
        Assert.Contains("AwardPopup/Description \"Finish the tutorial or\\nconfirm your\\ncalibration.\"", l[2]);
        // The language dropdown's Click has no behaviour: the screen stays as it was.
        Assert.Equal(l[3].Split("HTTP\n")[0], l[4].Split("HTTP\n")[0]);
        // TruncateText cuts the name to its width (12 characters here); the unbounded label keeps it whole.
        Assert.Contains("Menu/SongLoaded/PlayerName \"MaximilianLongname\"", l[5]);
        Assert.Contains("Menu/SongLoaded/Single/Name \"MaximilianLo\"", l[5]);
        Assert.DoesNotContain("Exception", o);
    }

    [Fact]
    public void SceneWidgets_DoTheirFrameWork()
    {
        InProcess.LoadScene(true);
        bool anims = Settings.anims;
        float sound = Settings.sound, music = Settings.music;
        try
        {
            // The overlay's sorting layer set once it is shown, the Facebook iOS loader handing on its component.
            var overlay = Host.Find("Overlay").GetComponent<SpriteRenderer>();
            Overlay.instance.Show();
            Host.Frame();
            Overlay.instance.Hide();
            Assert.Equal(("Overlay", 100), (overlay.sortingLayerName, overlay.sortingOrder));
            Assert.IsType<Facebook.IOSFacebook>(FB.facebook);
            Assert.Same(Host.Find("UnityFacebookSDKPlugin"), ((Component)FB.facebook).gameObject);

            // The circle grows with the animations setting only.
            var circle = Host.Find("Menu/Home/Circle").transform;
            Settings.anims = true;
            float x = circle.localScale.x;
            Host.Run(1);
            Assert.Equal(x + 0.1f, circle.localScale.x, 3);
            Settings.anims = false;
            Host.Run(1);
            Assert.Equal(x + 0.1f, circle.localScale.x, 3);

            // The sound slider sets the effects' volume and the music slider the music's.
            MenuManager.instance.ShowScreen("Settings");
            Host.Run(0.1f);
            Host.Drag(Host.Find("Menu/Settings/Sound/Knob"), -350, 0);
            Host.Drag(Host.Find("Menu/Settings/Music/Knob"), -700, 0);
            Host.Frame();
            Assert.Equal((0.5f, 0f), (MathF.Round(Settings.sound, 2), MathF.Round(Settings.music, 2)));
            Assert.All(MusicManager.instance.lookup.Values, a => Assert.Equal(Settings.music, a.volume));
            Assert.All(SfxManager.instance.lookup.Values, a => Assert.Equal(Settings.sound * 0.9f, a.volume, 4));

            // The IMGUI text field takes typed text and holds the focus for that frame.
            var field = Host.Find("Menu/Settings/Field").GetComponent<TextField>();
            Host.Type(field.gameObject, "hello");
            Host.Frame();
            Assert.Equal(("hello", true), (field.val, field.focussed));
            Host.Frame();
            Assert.Equal(("hello", false), (field.val, field.focussed));

            // Flash, traffic lights and the hold indicator of the round, shown through their public calls.
            var flash = Host.Find("Game/HUD/Flash").GetComponent<Flash>();
            var lights = Host.Find("Game/HUD/TrafficLights").GetComponent<TrafficLights>();
            var hold = Host.Find("Game/Board/Left/Hold").GetComponent<HoldIndicator>();
            foreach (Component c in new Component[] { flash, lights, hold }) c.transform.parent = null;
            Host.Frame();
            Assert.False(hold.gameObject.activeSelf);
            flash.Show();
            Host.Frame();
            Assert.True(flash.gameObject.activeSelf && flash.sc.color.a < 1);
            Host.Run(0.2f);
            Assert.False(flash.gameObject.activeSelf);
            string Lit() => string.Join(",", new[] { lights.red, lights.yellow, lights.green }.Select(b => b.sc.sprite.name));
            lights.ShowRed();
            Host.Run(1);
            Assert.Equal("red_on,yellow_off,green_off", Lit());
            Assert.True(lights.red.sc.color.r > 0.99f && lights.green.sc.color.r < 0.51f);
            lights.ShowGreen();
            Host.Run(1);
            Assert.Equal("red_off,yellow_off,green_on", Lit());
            Assert.True(lights.red.sc.color.r < 0.51f && lights.green.sc.color.r > 0.99f);
            Game.instance.song = DataManager.instance.songs[0];
            hold.Show(Game.instance.time - 1, 4);
            Assert.Equal(0, hold.pointer.sc.color.a);
            Host.Run(0.5f);
            Assert.True(hold.gameObject.activeSelf && hold.pointer.sc.color.a > 0.9f && hold.label.sc.color.a > 0.9f);
            Assert.Equal(90, hold.pointer.tc.eulerAngles.z, 1);
        }
        finally
        {
            Settings.anims = anims;
            Settings.sound = sound;
            Settings.music = music;
            Host.TearDown();
        }
    }
}
