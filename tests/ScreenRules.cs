using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// Rules under the screen jobs, in-process: the camera size search and anchors, the ad mediation file and
// network choice, the calibration tap offset.
public class ScreenRules
{

    [Fact]
    public void CameraSizer_SearchesASizeBetweenMinAndMax_AnchorsAndMoversFollowTheScreen() => InProcess.WithEngine(() =>
    {
        var go = new GameObject("Cam");
        go.SetActive(false);
        go.tag = "MainCamera";
        var cam = go.AddComponent<Camera>();
        var sizer = go.AddComponent<CameraSizer>();
        sizer.cameras = new[] { cam };
        (sizer.minSizePortrait, sizer.maxSizePortrait) = (new Vector2(720, 1280), new Vector2(1440, 2560));
        (sizer.minSizeLandscape, sizer.maxSizeLandscape) = (new Vector2(1280, 720), new Vector2(2560, 1440));
        go.SetActive(true);
        Assert.Equal(960, cam.orthographicSize, 2);
        float Height(int w, int h) { Host.SetScreen(w, h); Host.Frame(); return cam.orthographicSize * 2; }
        // The screen's own pixels when they fit; halved while too big, doubled while too small.
        Assert.Equal(1920, Height(2160, 3840), 2);
        Assert.Equal(1600, Height(480, 800), 2);
        // A halving or doubling that leaves the range falls back to the smallest fit of min at the screen's aspect.
        Assert.Equal(1280, Height(3000, 4000), 2);
        Assert.Equal(720f * 1300 / 700, Height(700, 1300), 1);
        // Landscape screens use the landscape limits.
        Assert.Equal(960, Height(800, 480), 2);
        Assert.Equal(1080, Height(1920, 1080), 2);
        sizer.zoom = 2;
        Assert.Equal(3840, Height(1080, 1920), 2);
        sizer.zoom = 1;

        Anchor Anchored(Anchor.Position p, bool horizontalOnly)
        {
            var a = new GameObject(p.ToString());
            a.SetActive(false);
            a.transform.position = new Vector3(1, 5, 2);
            var an = a.AddComponent<Anchor>();
            (an.position, an.horizontalOnly) = (p, horizontalOnly);
            a.SetActive(true);
            return an;
        }
        var br = Anchored(Anchor.Position.BOTTOM_RIGHT, false);
        var left = Anchored(Anchor.Position.LEFT, true);
        var top = Anchored(Anchor.Position.TOP, false);
        void At(float x, float y, Anchor a) => Assert.True(Vector3.Distance(new Vector3(x, y, 2), a.transform.position) < 0.01f, a.name + " at " + a.transform.position);
        // A mover takes its target's place and size in portrait and goes back to its own in landscape.
        var target = new GameObject("Target").transform;
        (target.position, target.localScale) = (new Vector3(0, 3, 0), new Vector3(2, 2, 2));
        var mover = new GameObject("Mover").AddComponent<OrientationMover>();
        mover.transform.position = new Vector3(7, -4, 0);
        mover.target = target;
        Host.Frame();
        At(540, -960, br);
        At(-540, 5, left);
        At(0, 960, top);
        Assert.Equal((new Vector3(0, 3, 0), 2f), (mover.transform.position, mover.transform.localScale.x));
        Height(1920, 1080);
        At(960, -540, br);
        At(-960, 5, left);
        At(0, 540, top);
        Assert.Equal((new Vector3(7, -4, 0), 1f), (mover.transform.position, mover.transform.localScale.x));
    });

    static string Lists(InterstitialManager im) => im.rate + "|" + string.Join(",", im.networks) + "|" + string.Join(",", im.backups);

    [Fact]
    public void GetNetworks_TakesAWellFormedFileAndSavesIt_IgnoresABrokenOne() => InProcess.WithEngine(() =>
    {
        var go = new GameObject("IM");
        go.SetActive(false);
        var im = go.AddComponent<InterstitialManager>();
        const string file = "5\r\nAdMob,Unity,bogus\r\ninmobi,APPLOVIN\r\n";
        im.GetNetworks(file);
        Assert.Equal("5|admob,unityads|inmobi,applovin", Lists(im));
        Assert.Equal(file, ObscuredPrefs.GetString("ad_networks_mediation", "none"));
        // No known network in the main list: the backups stand in for it.
        const string backupsOnly = "4\nnobody\nunity";
        im.GetNetworks(backupsOnly);
        Assert.Equal("4|unityads|unityads", Lists(im));
        foreach (string broken in new[] { "", "3\nadmob", "<html>\n<body>Not Found</body>\n</html>", "three\nadmob\nadmob", "2\nadmob\nnobody,unity ads" })
        {
            im.GetNetworks(broken);
            Assert.Equal("4|unityads|unityads", Lists(im));
            Assert.Equal(backupsOnly, ObscuredPrefs.GetString("ad_networks_mediation", "none"));
        }
    });

    class FakeNetwork : IConnector
    {
        public bool can;
        public int asked, shown;
        public bool CanShow { get { asked++; return can; } }
        public void Initialize() { }
        public void Show() => shown++;
    }

    [Fact]
    public void Show_EveryRateCalls_FallsBackToBackups_NamedNetworkDirectly_NothingWhenAdsRemoved() => InProcess.WithEngine(() =>
    {
        bool added = !User.achievements.Contains("ACHIEVEMENT_ID");
        if (added) User.achievements.Add("ACHIEVEMENT_ID");
        var removedUntil = User.adsDisabledDate;
        try
        {
            FakeNetwork a = new FakeNetwork(), b = new FakeNetwork { can = true }, u = new FakeNetwork { can = true };
            var im = new GameObject("IM").AddComponent<InterstitialManager>();
            im.connectors = new Dictionary<string, IConnector> { { "applovin", a }, { "admob", b }, { "unityads", u } };
            Host.Run(0.2f);
            (im.rate, im.networks, im.backups) = (3, new List<string> { "applovin" }, new List<string> { "applovin", "admob" });

            im.Show();
            Assert.Equal((0, 0), (a.asked, b.shown));
            im.Show();
            Assert.Equal((1, 0, 1), (a.asked, a.shown, b.shown));
            im.Show();
            im.Show();
            Assert.Equal(1, b.shown);
            // A named network is asked alone, outside the lists.
            im.Show("unityads");
            Assert.Equal((1, 1, 1), (a.asked, b.shown, u.shown));
            // When no network can show, the count stays due and the next call tries again.
            b.can = false;
            im.Show(); im.Show(); im.Show();
            Assert.Equal((2, 0), (b.asked, b.shown - 1));
            b.can = true;
            im.Show();
            Assert.Equal(2, b.shown);

            // AdMob shows its ad once and asks for the next one, shown the next time AdMob is picked.
            var admob = new AdmobConnector();
            admob.Initialize();
            Host.Frame();
            im.connectors["admob"] = admob;
            for (int i = 0; i < 6; i++) { im.Show("admob"); Host.Frame(); }
            Assert.Equal(2, Host.logs.Count(x => x == "AdMob: showing interstitial"));
            Assert.DoesNotContain("AdMob: no interstitial loaded", Host.logs);

            User.adsDisabledDate = DateTime.Now.AddDays(1);
            for (int i = 0; i < 4; i++) { im.Show(); im.Show("unityads"); }
            Assert.Equal((2, 1), (b.shown, u.shown));
        }
        finally
        {
            User.adsDisabledDate = removedUntil;
            if (added) User.achievements.Remove("ACHIEVEMENT_ID");
        }
    });

    [Fact]
    public void SyncTap_RecordsTheSignedDistanceToTheNearestBeat_ShowsTheNegatedMean() => InProcess.WithEngine(() =>
    {
        var go = new GameObject("Sync");
        go.SetActive(false);
        go.AddComponent<AudioSource>().clip = AudioClip.Create("sync", 44100 * 10, 1, 44100, false);
        var sync = go.AddComponent<SyncScreen>();
        sync.displayDisplay = new GameObject("Value").AddComponent<TextMesh>();
        // Song time is the clip time less the audio offset and the song's offset: here the clip time.
        var song = new Song("S", "S", "h", true) { offset = -Settings.audioOffset };
        const BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
        typeof(SyncScreen).GetField("song", f).SetValue(sync, song);
        void Tap(float t) { sync.ac.time = t; sync.Tap(); }
        Tap(1.00f);
        Assert.Empty(sync.offsets);
        typeof(SyncScreen).GetField("started", f).SetValue(sync, true);
        Tap(1.00f);
        Tap(0.90f);
        Tap(2.41f);
        Assert.Equal(new[] { 0.04f, -0.06f, 0.01f }, sync.offsets.Select(o => (float)Math.Round(o, 4)));
        Assert.Equal("0.003", sync.displayDisplay.text);
    });
}
