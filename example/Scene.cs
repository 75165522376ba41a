// The scene, in code: every object the scripts use, with the fields the editor would have set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using A = MyButton.Actions;

/// <summary>
/// Builds every object at runtime when Program registers Build with the host. Build creates the
/// camera first, then the managers and popups, then the game, then the menu that links to the game.
/// </summary>
public static class Scene
{
    // The project folder (Data/ is read from it).
    public static string root = ".";

    /// <summary>
    /// A cache keyed by sprite name, so every request for the same name returns the same Sprite.
    /// All of these sprites share one blank 64×64 texture.
    /// </summary>
    static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    static Texture2D blank;
    /// <summary>
    /// Indexed by digit value: digits[i] is the sprite named i.ToString(). digitsComma adds "," at
    /// index 10.
    /// </summary>
    static Sprite[] digits, digitsComma;
    /// <summary>
    /// Saved by Build for use later in BuildMenu: Sld gives camB to each slider knob, and the
    /// TextField gets cam. The camera must therefore be created before BuildMenu runs.
    /// </summary>
    static BaseClass camB;
    static Camera cam;

    public static void Build()
    {
        // The sprites are created in order 0 to 9, so the position in the array matches the digit.
        digits = Enumerable.Range(0, 10).Select(i => S(i.ToString())).ToArray();
        digitsComma = digits.Append(S(",")).ToArray();

        var cams = O("Cameras");
        var mc = O("Main Camera", cams, 0, 0, -10);
        mc.tag = "MainCamera";
        cam = mc.AddComponent<Camera>();
        cam.orthographic = true;
        // An orthographic size of 9.6 is the half-height, so the camera shows 19.2 world units
        // vertically. HUD elements placed at y up to 9.4 sit just inside the top edge.
        cam.orthographicSize = 9.6f;
        camB = mc.AddComponent<BaseClass>();
        var sizer = cams.AddComponent<CameraSizer>();
        sizer.cameras = new[] { cam };
        sizer.minSizePortrait = new Vector2(720, 1280);
        sizer.maxSizePortrait = new Vector2(1440, 2560);
        sizer.minSizeLandscape = new Vector2(1280, 720);
        sizer.maxSizeLandscape = new Vector2(2560, 1440);
        sizer.scale = 0.01f;

        // Each manager guarded by an instance check is created only when none exists yet.
        // SfxManager has no such check and gets a new object on every Build.
        if (DataManager.instance == null)
        {
            var dm = O("DataManager").AddComponent<DataManager>();
            // Lines drops blank lines and returns an empty array when the file is missing. In that
            // case awardData is "" and awards is empty.
            string[] aw = Lines("awards.txt");
            dm.awardData = string.Join("\n", aw);
            // The sprite name is the trimmed text before the first ';'. For example, "first_win;
            // ..." gives the sprite "first_win".
            dm.awards = aw.Select(l => S(l.Split(';')[0].Trim())).ToArray();
            // Each line is split on ';'. For example, "us;United States" gives the code "us", the
            // name "United States" and the flag sprite S("us").
            dm.countries = Lines("countries.txt").Select(l => l.Split(';'))
                .Select(c => new DataManager.Country { code = c[0].Trim(), name = c[1].Trim(), flag = S(c[0].Trim()) }).ToArray();
        }
        if (MusicManager.instance == null)
            O("MusicManager").AddComponent<MusicManager>().music = new[] { new MusicManager.MusicInfo { type = MusicType.SELECT_MUSIC, clip = Clip("select_music", 60) } };
        // One effect for each SfxType except NONE, each with a silent one-second clip named after
        // the lower-cased enum name.
        O("SfxManager").AddComponent<SfxManager>().sfx = Enum.GetValues<SfxType>().Where(t => t != SfxType.NONE)
            .Select(t => new SfxManager.SfxInfo { type = t, clip = Clip(t.ToString().ToLower(), 1) }).ToArray();
        if (InterstitialManager.instance == null) O("InterstitialManager").AddComponent<InterstitialManager>().rate = 3;

        // The overlay gets a 2D collider, and ChangeSortingLayer gets the "Overlay" layer at order
        // 100.
        var ov = Img<Overlay>("Overlay", null, "overlay");
        ov.gameObject.AddComponent<BoxCollider2D>();
        var csl = ov.gameObject.AddComponent<ChangeSortingLayer>();
        csl.layer = "Overlay";
        csl.order = 100;

        var ap = O("AwardPopup").AddComponent<AwardPopup>();
        var apg = ap.gameObject;
        Img("Bg", apg, "popup_bg");
        // The icon is created with no sprite.
        ap.sprite = SprO("Icon", apg, null, 0, 2).GetComponent<SpriteRenderer>();
        ap.title = Smart("Title", apg, 8, 0, 0.5f);
        ap.description = Smart("Description", apg, 8, 0, -0.8f);
        Btn("Close", apg, 0, -3, (A.MESSAGE_UPWARDS, "Close"));

        O("ShareWrapper").AddComponent<ShareWrapper>();
        O("ImmersiveMode").AddComponent<ImmersiveModeInitializer>();
        O("FacebookLoader").AddComponent<Facebook.IOSFacebookLoader>();

        // The game is built first because BuildMenu stores it on the MenuManager.
        var game = BuildGame();
        BuildMenu(game);
        // Created inactive; Program activates it only with --twitter-test.
        O("TwitterTest", null, 0, 0, 0, false).AddComponent<TwitterSNSTest>();
    }

    static Game BuildGame()
    {
        var go = O("Game");
        go.AddComponent<AudioSource>();
        var g = go.AddComponent<Game>();
        // Both this camera and the Board sit at x = 100, away from the menu objects at x = 0. The
        // camera is raised and pulled back from the board.
        var c3 = O("Camera3D", go, 100, 7.33f, -5.3f);
        var cam3 = c3.AddComponent<Camera>();
        cam3.fieldOfView = 60;
        g.cam3D = c3.AddComponent<BaseClass>();

        var board = O("Board", go, 100, 0);
        // Builds one pad: a light, a button sprite named "pad_" plus the lower-cased name, an
        // animated hand, a hold indicator with a pointer and a label, and a 3D collider. The
        // collider is tied to the pad, to the 3D camera and to one key.
        ControllerButton Pad(string n, ControllerButton.Type t, KeyCode k, float x)
        {
            var b = O(n, board, x, 0);
            var cb = b.AddComponent<ControllerButton>();
            cb.type = t;
            var l = O("Light", b, 0, 1);
            l.AddComponent<Light>().intensity = 2;
            cb.light = l.AddComponent<BaseClass>();
            cb.button = Img("Button", b, "pad_" + n.ToLower(), 0, 0.88f);
            var hand = SprO("Hand", b, "hand", 0, 1.5f);
            hand.AddComponent<Animator>();
            cb.hand = hand.AddComponent<BaseClass>();
            var hold = Img<HoldIndicator>("Hold", b, "hold", 0, 2.5f);
            hold.pointer = Img("Pointer", hold.gameObject, "hold_pointer");
            hold.label = Img("Label", hold.gameObject, "hold_label");
            cb.hold = hold;
            var col = O("Collider", b);
            col.AddComponent<BoxCollider>();
            var cc = col.AddComponent<ControllerCollider>();
            cc.button = cb;
            cc.cam = cam3;
            cc.keyCode = k;
            return cb;
        }
        // The four pads sit at x = -3, -1, 1 and 3, centred on the board, and are paired with the
        // arrow keys in order.
        g.buttonLeft = Pad("Left", ControllerButton.Type.LEFT, KeyCode.LeftArrow, -3);
        g.buttonUp = Pad("Up", ControllerButton.Type.UP, KeyCode.UpArrow, -1);
        g.buttonDown = Pad("Down", ControllerButton.Type.DOWN, KeyCode.DownArrow, 1);
        g.buttonRight = Pad("Right", ControllerButton.Type.RIGHT, KeyCode.RightArrow, 3);

        var hud = O("HUD", go);
        g.highlightRed = Img("HighlightRed", hud, "highlight_red", 0, 6.5f);
        g.highlightGreen = Img("HighlightGreen", hud, "highlight_green", 0, 6.5f);
        g.timerBar = Img("TimerBar", hud, "timer_bar", -5.4f, 9.4f);
        var br = O("BottomRight", hud).AddComponent<Anchor>();
        br.position = Anchor.Position.BOTTOM_RIGHT;
        g.bottomRight = br;
        g.indicator1 = Img("Indicator1", hud, "indicator", -6, 7.2f);
        g.indicator2 = Img("Indicator2", hud, "indicator", -6, 5.6f);
        g.beat = Txt("Beat", hud, "", 0, 8.2f);
        // Uses digitsComma, so the score label can show the comma sprite as well as digits.
        g.scoreLabel = Num("Score", hud, 4.5f, 8.5f, digitsComma);
        var hearts = O("Hearts", hud, -3, 8.5f).AddComponent<Hearts>();
        hearts.spriteOn = S("heart_on");
        hearts.spriteOff = S("heart_off");
        // Heart i sits at x = i - 1.5, which places the four hearts at -1.5, -0.5, 0.5 and 1.5,
        // centred on the Hearts object.
        hearts.hearts = Enumerable.Range(0, 4).Select(i => Img("Heart" + (i + 1), hearts.gameObject, "heart_on", i - 1.5f, 0)).ToArray();
        g.hearts = hearts;
        g.endGreen = S("end_green"); g.midGreen = S("mid_green");
        g.endYellow = S("end_yellow"); g.midYellow = S("mid_yellow");
        g.endRed = S("end_red"); g.midRed = S("mid_red");

        var combo = O("Combo", hud, 0, 3).AddComponent<Combo>();
        combo.num = Num("Number", combo.gameObject, 0.8f, 0, digits);
        combo.combo = Img("Text", combo.gameObject, "combo", -1, 0);
        // Starts at (6.92, -3.73) and targets the ComboLabelPortrait object at (0, 3.11). Both
        // positions are treated as local.
        var mover = Img<OrientationMover>("ComboLabel", hud, "label_ok", 6.92f, -3.73f);
        mover.local = mover.localTarget = true;
        mover.target = O("ComboLabelPortrait", hud, 0, 3.11f).transform;
        combo.lbl = mover;
        // The same OrientationMover fills both fields.
        combo.lblMoved = mover;
        combo.spritesBad = new[] { S("label_bad1"), S("label_bad2") };
        combo.spritesOk = new[] { S("label_ok1"), S("label_ok2") };
        combo.spritesGood = new[] { S("label_good1"), S("label_good2") };
        combo.spritesGreat = new[] { S("label_great1"), S("label_great2") };

        var lost = Img<LostLife>("LostLife", hud, "lost_life");
        lost.deathColor = new Color(1, 0, 0, 1);
        // Takes the SpriteRenderers of the four HUD hearts, in order.
        lost.sprites = hearts.hearts.Select(h => h.GetComponent<SpriteRenderer>()).ToArray();

        var pause = Btn("Pause", hud, 4.8f, 9.2f, (A.PAUSE, ""));
        // Starts inactive and is linked to the HUD pause button.
        var ps = O("PauseScreen", go, 0, 0, 0, false).AddComponent<PauseScreen>();
        ps.pauseButton = pause;
        ps.bg = Img("Bg", ps.gameObject, "pause_bg");
        var pop = O("Popup", ps.gameObject);
        ps.popup = B(pop);
        Btn("Resume", pop, 0, 2, (A.RESUME, ""));
        Btn("Restart", pop, 0, 0, (A.RESTART, ""));
        Btn("Quit", pop, 0, -2, (A.QUIT, ""));
        g.pauseScreen = ps;

        var tut = O("Tutorial", hud, 0, -1);
        // Seven images under one parent, with sprites such as "tutorial_howtoplay" and
        // "tutorial_ready". The array keeps the order of this list.
        g.tutorial = new[] { "HowToPlay", "Text1", "Text2", "Text3", "Watch", "Repeat", "Ready" }
            .Select(n => Img(n, tut, "tutorial_" + n.ToLower())).ToArray();

        var sq = O("Sequencer", hud, 0, 6.4f);
        var top = O("Top", sq).AddComponent<TopSequencer>();
        // Each spawner gets one inactive-style note template. The template uses the sprite "note_"
        // plus the lower-cased name, a highlight sprite, and "Off" and "Bg" children.
        Spawner Sp(string n, float y)
        {
            var s = O(n, top.gameObject).AddComponent<Spawner>();
            var note = Img<SequencerNote>("Note", s.gameObject, "note_" + n.ToLower(), 0, y);
            note.ds = S("note_" + n.ToLower());
            note.highlight = S("note_highlight");
            note.off = Img("Off", note.gameObject, "note_" + n.ToLower());
            note.bg = Img("Bg", note.gameObject, "note_bg");
            s.original = note;
            return s;
        }
        // Notes are offset by 0.4 in y, from red at -0.6 up to blue at 0.6.
        top.spawnerRed = Sp("Red", -0.6f);
        top.spawnerYellow = Sp("Yellow", -0.2f);
        top.spawnerGreen = Sp("Green", 0.2f);
        top.spawnerBlue = Sp("Blue", 0.6f);
        g.seq = top;
        var grid = O("Grid", sq).AddComponent<TopSequencerGrid>();
        grid.lineTemplate = Img("Line", grid.gameObject, "grid_line");
        grid.lineTemplateBottom = Img("LineBottom", grid.gameObject, "grid_line", 0, -1.56f);
        g.grid = grid;

        Img<Flash>("Flash", hud, "flash");
        var tl = O("TrafficLights", hud, -4.5f, 4.5f).AddComponent<TrafficLights>();
        tl.red = Img("Red", tl.gameObject, "red_off", 0, 0.6f);
        tl.yellow = Img("Yellow", tl.gameObject, "yellow_off");
        tl.green = Img("Green", tl.gameObject, "green_off", 0, -0.6f);
        // Each colour has two sprites: index 0 is the off sprite and index 1 is the on sprite.
        tl.redSprites = new[] { S("red_off"), S("red_on") };
        tl.yellowSprites = new[] { S("yellow_off"), S("yellow_on") };
        tl.greenSprites = new[] { S("green_off"), S("green_on") };
        return g;
    }

    static void BuildMenu(Game game)
    {
        var menu = O("Menu");
        var mm = menu.AddComponent<MenuManager>();
        mm.game = game;
        // avatars[0] is "avatar1" and avatars[7] is "avatar8".
        mm.avatars = Enumerable.Range(1, 8).Select(i => S("avatar" + i)).ToArray();
        var screens = new List<MenuScreen>();
        // Creates the screen inactive under Menu, sets the select music, and adds it to the
        // screens list. Creation order therefore becomes the order of mm.screens.
        T Scr<T>(string n) where T : MenuScreen
        {
            var s = O(n, menu, 0, 0, 0, false).AddComponent<T>();
            s.music = MusicType.SELECT_MUSIC;
            screens.Add(s);
            return s;
        }
        void Back(GameObject p) => Btn("Back", p, -4.5f, 8.8f, (A.BACK, ""));
        void Coins(GameObject p)
        {
            var c = O("Coins", p, 3.5f, 8.8f).AddComponent<CoinsWidget>();
            c.lbl = Num("Amount", c.gameObject, 0, 0, digits);
            Img("Icon", c.gameObject, "coin", 0.6f, 0);
        }

        // Home
        var home = Scr<HomeScreen>("Home");
        var h = home.gameObject;
        SprO("BgPortrait", h, "bg_portrait").AddComponent<OrientationHider>();
        var bgl = SprO("BgLandscape", h, "bg_landscape");
        // The landscape background starts with its renderer off and is marked to hide in portrait.
        // The portrait one keeps the defaults.
        bgl.GetComponent<SpriteRenderer>().enabled = false;
        bgl.AddComponent<OrientationHider>().hidePortrait = true;
        Img<Circle>("Circle", h, "circle");
        var logo = O("Logo", h, 0, 5).AddComponent<OrientationReactor>();
        logo.elements = new[] {
            new OrientationReactor.OrientationInfo { requirePortrait = true, target = Img("Portrait", logo.gameObject, "logo_portrait") },
            new OrientationReactor.OrientationInfo { requireLandscape = true, target = Img("Landscape", logo.gameObject, "logo_landscape") } };
        // The GOTO parameters are screen object names as given to Scr, such as "SongSelect".
        home.btnPlay = Btn("Play", h, 0, 0, (A.GOTO, "SongSelect"));
        Btn("Tutorial", h, 0, -2.5f, (A.TUTORIAL, ""));
        Btn("Settings", h, -3, -6, (A.GOTO, "Settings"));
        Btn("Shop", h, -1, -6, (A.GOTO, "Shop"));
        Btn("Awards", h, 1, -6, (A.GOTO, "Awards"));
        Btn("Leaderboards", h, 3, -6, (A.GOTO, "Leaderboards"));
        Coins(h);

        // Song list
        var ss = Scr<SongSelectScreen>("SongSelect");
        var sg = ss.gameObject;
        sg.AddComponent<AudioSource>();
        Btn("Back", sg, -4.5f, 8.8f, (A.GOTO, "Home"));
        Coins(sg);
        ss.scroller = List("List", sg, 0, 6.5f, 0);
        // The item template starts inactive under the list.
        var it = O("Item", ss.scroller.gameObject, 0, 0, 0, false).AddComponent<SongSelectItem>();
        var ig = it.gameObject;
        it.bg = Img("Bg", ig, "item_bg", -5, 0);
        it.rightCap = Img("RightCap", ig, "item_cap", 5, 0);
        it.title = Smart("Title", ig, 7, -1, 0.8f);
        it.newSprite = Img("New", ig, "new", -5, 1);
        it.btnPreview = Btn("Preview", ig, -4.5f, -0.5f, (A.MESSAGE_UPWARDS, "Preview"));
        it.btnStop = Btn("Stop", ig, -4.5f, -0.5f, (A.MESSAGE_UPWARDS, "Stop"));
        it.btnDownload = Btn("Download", ig, -3.5f, -0.5f, (A.MESSAGE_UPWARDS, "Download"));
        it.btnEasy = Btn("Easy", ig, -2.5f, -0.5f, (A.MESSAGE_UPWARDS, "SetEasy"));
        it.btnHard = Btn("Hard", ig, -1.5f, -0.5f, (A.MESSAGE_UPWARDS, "SetHard"));
        it.btnPlay = Btn("Play", ig, 4, 0, (A.MESSAGE_UPWARDS, "Select"));
        it.lblPlay = Img("PlayLabel", ig, "play_label", 4, 0);
        it.lockSprite = Btn("Lock", ig, 4, 0, (A.MESSAGE_UPWARDS, "Unlock"));
        it.price = Num("Price", ig, 3, 0, digits);
        it.highscore = Num("Highscore", ig, 1, -0.5f, digitsComma);
        it.percentage = Num("Percentage", ig, 3.6f, -0.5f, digits);
        it.bracketLeft = Img("BracketLeft", ig, "bracket_left", 4.2f, -0.5f);
        it.progress = Bar("Progress", ig, -5, -1.2f);
        (it.easyOn, it.easyOff, it.hardOn, it.hardOff) = (S("easy_on"), S("easy_off"), S("hard_on"), S("hard_off"));
        // Five pip images, with the easy and hard pip sprites kept for swapping.
        it.difficulty = Pips(ig, 1.2f);
        (it.difficultyEasy, it.difficultyHard) = (S("pip_easy"), S("pip_hard"));
        ss.template = it;

        // Song details
        // SongDetails.OnEnable reads scroller.origin, made in Scroller.Awake: on a child it would not be
        // awake yet, so the screen itself is the scroller (its Scroller added before SongDetails).
        var dsc = List("SongDetails", menu, 0, 0, 0, false);
        // Replaces the default hit area set by List, (-5.4, 1, 10.8, 16), with a shorter one
        // starting at y = 3.
        dsc.hitArea = new Rect(-5.4f, 3, 10.8f, 12);
        var sd = dsc.gameObject.AddComponent<SongDetails>();
        sd.music = MusicType.SELECT_MUSIC;
        // SongDetails is not made by Scr, so its music and its place in the screens list are set
        // here by hand.
        screens.Add(sd);
        var dg = sd.gameObject;
        Back(dg);
        Btn("Play", dg, 0, -8, (A.GOTO, "SongLoaded"));
        sd.title = Smart("Title", dg, 9, 0, 7.5f);
        sd.bg = Img("Bg", dg, "item_bg", -5, 5.5f);
        sd.rightCap = Img("RightCap", dg, "item_cap", 5, 5.5f);
        sd.btnEasy = Btn("Easy", dg, -2.5f, 5.5f, (A.MESSAGE_UPWARDS, "SetEasy"));
        sd.btnHard = Btn("Hard", dg, -1, 5.5f, (A.MESSAGE_UPWARDS, "SetHard"));
        (sd.easyOn, sd.easyOff, sd.hardOn, sd.hardOff) = (S("easy_on"), S("easy_off"), S("hard_on"), S("hard_off"));
        sd.highscore = Num("Highscore", dg, 1, 4.5f, digitsComma);
        sd.percentage = Num("Percentage", dg, 3.6f, 4.5f, digits);
        sd.bracketLeft = Img("BracketLeft", dg, "bracket_left", 4.2f, 4.5f);
        sd.progress = Bar("Progress", dg, -5, 3.8f);
        sd.difficulty = Pips(dg, 6.5f);
        (sd.difficultyEasy, sd.difficultyHard) = (S("pip_easy"), S("pip_hard"));
        sd.noScores = B(Txt("NoScores", dg, "LOADING SCORES", 0, 1).gameObject);
        sd.scroller = dsc;
        // The row template starts inactive under "Rows", which sits at y = 2.
        var row = Img<SongDetailsScoreItem>("Row", O("Rows", dg, 0, 2), "row_normal", 0, 0, false);
        (row.startY, row.maxY) = (2.5f, 4);
        (row.bgNormal, row.bgMe) = (S("row_normal"), S("row_me"));
        var rg = row.gameObject;
        row.lblCount = Txt("Rank", rg, "", -4.5f, 0);
        row.avatar = Img<AvatarLoader>("Avatar", rg, "avatar1", -3.5f, 0);
        row.flag = Img("Flag", rg, "us", -2.5f, 0);
        row.lblUsername = Txt("Name", rg, "", 0, 0);
        row.lblScore = Num("Score", rg, 4.5f, 0, digitsComma);
        sd.template = row;

        // Pre-play
        var sl = Scr<SongLoadedScreen>("SongLoaded");
        var lg = sl.gameObject;
        Back(lg);
        sl.title = Smart("Title", lg, 9, 0, 7.5f);
        sl.textName = B(Txt("PlayerName", lg, "", 0, 6).gameObject);
        var single = O("Single", lg, 0, 2);
        sl.single = B(single);
        sl.avatarSingle = Img<AvatarLoader>("Avatar", single, "avatar1");
        sl.nameSingle = Trunc("Name", single, 0, -1.5f);
        var multi = O("Multi", lg, 0, 2);
        sl.multi = B(multi);
        Img("Vs", multi, "vs");
        sl.avatarYou = Img<AvatarLoader>("AvatarYou", multi, "avatar1", -3, 0);
        sl.avatarOther = Img<AvatarLoader>("AvatarOther", multi, "avatar1", 3, 0);
        sl.nameYou = Trunc("NameYou", multi, -3, -1.5f);
        sl.nameOther = Trunc("NameOther", multi, 3, -1.5f);
        sl.scoreYou = Txt("ScoreYou", multi, "", -3, -2.3f);
        sl.scoreOther = Txt("ScoreOther", multi, "", 3, -2.3f);
        sl.btnPowerup = Btn("PowerUp", lg, 0, -2.8f, (A.OPEN_POWERUPS, ""));
        // One image per PowerUp name, placed on the power-up button and named "powerup_" plus the
        // lower-cased name.
        sl.powerups = Enum.GetNames<Game.PowerUp>().Select(n => Img(n, sl.btnPowerup.gameObject, "powerup_" + n.ToLower())).ToArray();
        sl.btnPlay = Btn("Play", lg, 0, -6, (A.DO_PLAY, ""));
        sl.selectPowerupOverlay = Btn("PopupOverlay", lg, 0, 0, (A.CLOSE_POWERUPS, ""));
        var pp = O("Popup", lg);
        sl.selectPowerup = B(pp);
        // Skip(1) leaves out the first PowerUp name. Button i sits at y = 4 - 2i, so three names
        // give 4, 2 and 0.
        var pus = Enum.GetNames<Game.PowerUp>().Skip(1).ToArray();
        for (int i = 0; i < pus.Length; i++) Btn(pus[i], pp, 0, 4 - 2 * i, (A.SELECT_POWERUP, pus[i]));
        Btn("Close", pp, 0, -6, (A.CLOSE_POWERUPS, ""));

        // Results
        var rs = Scr<Results>("Results");
        var rg2 = rs.gameObject;
        rs.title = Smart("Title", rg2, 9, 0, 7.5f);
        rs.lblEasy = Img("Easy", rg2, "label_easy", 0, 6.5f);
        rs.lblHard = Img("Hard", rg2, "label_hard", 0, 6.5f);
        rs.bg = Img("Bg", rg2, "item_bg", -5, 5);
        rs.rightCap = Img("RightCap", rg2, "item_cap", 5, 5);
        rs.score = Num("Score", rg2, 2, 5, digitsComma);
        rs.combo = Num("Combo", rg2, 2, 4, digits);
        rs.percentage = Num("Percentage", rg2, 1.6f, 3, digits);
        rs.percentageDecimals = Num("Decimals", rg2, 2.6f, 3, digits);
        // The decimals label is set to two digits with zero fill.
        rs.percentageDecimals.amount = 2;
        rs.percentageDecimals.fillZeroes = true;
        rs.bracketLeft = Img("BracketLeft", rg2, "bracket_left", 4.2f, 3);
        rs.progress = Bar("Progress", rg2, -5, 2.3f);
        rs.max = Img("Max", rg2, "max", 6.4f, 5);
        rs.maxCombo = Img("MaxCombo", rg2, "max", 6.4f, 4);
        rs.maxPercentage = Img("MaxPercentage", rg2, "max", 6.4f, 3);
        rs.avatar1 = Img<AvatarLoader>("Avatar1", rg2, "avatar1", 3.2f, 0);
        rs.username1 = Txt("Name1", rg2, "", 3.2f, -1.5f);
        rs.score1 = Txt("Score1", rg2, "", 3.2f, -2.2f);
        rs.vs = Img("Vs", rg2, "vs", 0, 0);
        rs.avatar2 = Img<AvatarLoader>("Avatar2", rg2, "avatar1", -3.2f, 0);
        rs.username2 = Txt("Name2", rg2, "", -3.2f, -1.5f);
        rs.score2 = Txt("Score2", rg2, "", -3.2f, -2.2f);
        rs.winner = Img("Winner", rg2, "winner", 3.2f, 1.5f);
        rs.lblCoins = B(Txt("Coins", rg2, "", 0, -3.5f).gameObject);
        Btn("Continue", rg2, 2.5f, -6, (A.RELOAD_AND_GOTO, "SongSelect"));
        Btn("Retry", rg2, -2.5f, -6, (A.RESTART, ""));
        Btn("ShareFacebook", rg2, -1, -8, (A.SHARE_FB, ""));
        Btn("ShareTwitter", rg2, 1, -8, (A.SHARE_TW, ""));

        // Game over
        var gov = Scr<GameOverScreen>("GameOver");
        var og = gov.gameObject;
        gov.label = Img("Label", og, "game_over", 0, 5);
        // Three empty hearts at x = -1, 0 and 1.
        gov.hearts = Enumerable.Range(0, 3).Select(i => Img("Heart" + (i + 1), og, "heart_off", i - 1, 3)).ToArray();
        Btn("Retry", og, -2.5f, -6, (A.RESTART, ""));
        Btn("Continue", og, 2.5f, -6, (A.RELOAD_AND_GOTO, "SongSelect"));

        // Settings
        var st = Scr<SettingsScreen>("Settings");
        var tg = st.gameObject;
        Back(tg);
        var av = Btn("Avatar", tg, -3.5f, 6.5f, (A.GOTO, "SelectAvatar"));
        st.avatar = Img<AvatarLoader>("Image", av.gameObject, "avatar1");
        st.txtNickname = O("Nickname", tg, 1, 6.5f).AddComponent<UnityEngine.UI.InputField>();
        st.connectFb = Btn("ConnectFacebook", tg, -2.5f, 4.5f, (A.CONNECT_FB, ""));
        st.disconnectFb = Btn("DisconnectFacebook", tg, -2.5f, 4.5f, (A.DISCONNECT_FB, ""));
        st.connectTwitter = Btn("ConnectTwitter", tg, 2.5f, 4.5f, (A.CONNECT_TW, ""));
        st.disconnectTwitter = Btn("DisconnectTwitter", tg, 2.5f, 4.5f, (A.DISCONNECT_TW, ""));
        st.sliderSound = Sld("Sound", tg, 2.5f).knob;
        st.sliderMusic = Sld("Music", tg, 1).knob;
        var anims = Btn("Animations", tg, 3, -0.5f, (A.SET_ANIMS, ""));
        anims.isCheckBox = true;
        anims.check = SprO("Check", anims.gameObject, "check");
        // The dropdown gets its own collider and button, whose only action sends the message
        // "Click".
        var dd = Img<Dropdown>("Language", tg, "dropdown", -2, -0.5f);
        dd.gameObject.AddComponent<BoxCollider2D>();
        var ddb = dd.gameObject.AddComponent<MyButton>();
        ddb.actions = Acts(new[] { (A.MESSAGE, "Click") });
        st.lang = Txt("Value", dd.gameObject, "", 0.5f, 0);
        // Each code also names a sprite, "lang_" plus the code, and a button.
        string[] langs = { "en", "es", "fr", "de", "it", "zh", "ko", "ja" };
        dd.items = langs.Select(l => new Dropdown.DropdownItem { val = l, sprite = S("lang_" + l) }).ToArray();
        dd.template = Img("Template", dd.gameObject, "lang_en", 0, 0, false);
        var opts = O("Options", dd.gameObject, 0, -1.2f);
        dd.container = B(opts);
        // Four options per row. The x position (i % 4) * 1.2 - 1.8 gives -1.8, -0.6, 0.6 and 1.8,
        // and integer division moves each row down by 1.2. For example, "it" (i = 4) lands at
        // (-1.8, -1.2). Each option sets the language, then goes to Settings.
        for (int i = 0; i < langs.Length; i++) Btn(langs[i], opts, (i % 4) * 1.2f - 1.8f, -(i / 4) * 1.2f, (A.SET_LANG, langs[i]), (A.GOTO, "Settings"));
        var cb = Btn("Country", tg, 0, -3.5f, (A.GOTO, "SelectCountry"));
        // The flag starts with no sprite.
        st.flag = Img("Flag", cb.gameObject, null, -1.5f, 0);
        st.country = Txt("Name", cb.gameObject, "", 0.5f, 0);
        Btn("Calibrate", tg, 3, -5, (A.GOTO, "Sync"));
        st.adsiOS = Img("AdsiOS", tg, "ads_ios", 0, -6.5f);
        st.adsAndroid = Btn("RemoveAds", tg, 0, -6.5f, (A.GOTO, "Shop"));
        var rem = O("AdsRemoved", tg, 0, -6.5f);
        st.adsRemoved = B(rem);
        st.adsRemovedLabel = B(Txt("Label", rem, "").gameObject);
        st.device = Txt("Device", tg, "", 0, -8.5f);
        var tf = Img<TextField>("Field", tg, "field", 0, -7.5f);
        tf.cam = cam;
        // The text field gets a new default GUISkin instance.
        tf.skin = ScriptableObject.CreateInstance<GUISkin>();

        // Avatar picker
        var sa = Scr<SelectAvatarScreen>("SelectAvatar");
        Back(sa.gameObject);
        // The template's actions, SET_AVATAR "1" and then BACK, run in that order. The template is
        // then hidden.
        var tpl = Btn("Item", O("Grid", sa.gameObject, 0, 6), 0, 0, (A.SET_AVATAR, "1"), (A.BACK, ""));
        tpl.gameObject.SetActive(false);
        sa.template = tpl;

        // Country picker
        var sc = Scr<SelectCountryScreen>("SelectCountry");
        Back(sc.gameObject);
        // The list height is 2.5 per non-blank line of countries.txt. For example, 40 countries
        // give 100.
        var cl = List("List", sc.gameObject, 0, 6, 2.5f * Lines("countries.txt").Length);
        var ct = Btn("Item", cl.gameObject, 0, 0, (A.SET_COUNTRY, "us"), (A.BACK, ""));
        ct.icon = Img("Flag", ct.gameObject, null, -2, 0);
        ct.label = B(Txt("Name", ct.gameObject, "", 1, 0).gameObject);
        sc.template = ct;

        // Calibration
        var sy = Scr<SyncScreen>("Sync");
        var yg = sy.gameObject;
        // No screen music, and stopMusic is set.
        sy.music = MusicType.None;
        sy.stopMusic = true;
        yg.AddComponent<AudioSource>();
        Back(yg);
        sy.light1 = Img("Light1", yg, "light_off", -2, 5);
        sy.light2 = Img("Light2", yg, "light_off", 2, 5);
        (sy.lightOn, sy.lightOff) = (S("light_on"), S("light_off"));
        sy.slider = Sld("AudioOffset", yg, 2);
        sy.audioDisplay = Txt("AudioValue", yg, "", 4.5f, 2);
        sy.inputSlider = Sld("DisplayOffset", yg, 0);
        sy.displayDisplay = Txt("DisplayValue", yg, "", 4.5f, 0);
        sy.device = Txt("Device", yg, "", 0, 7);
        Btn("Start", yg, -3, -2, (A.START_SYNC, ""));
        sy.tap = Btn("Tap", yg, 0, -4, (A.SYNC_TAP, ""));
        // onDown is set on the tap button.
        sy.tap.onDown = true;
        Btn("Reset", yg, -3, -7, (A.RESET_SYNC, ""));
        Btn("Confirm", yg, 3, -7, (A.CONFIRM_SYNC, "true"));

        // Shop
        var sh = Scr<ShopScreen>("Shop");
        var hg = sh.gameObject;
        Back(hg);
        Coins(hg);
        // Each PURCHASE parameter is a product id string.
        Btn("Basic", hg, 0, 5, (A.PURCHASE, "coins_basic"));
        Btn("Standard", hg, 0, 3, (A.PURCHASE, "coins_standard"));
        Btn("Ultimate", hg, 0, 1, (A.PURCHASE, "coins_ultimate"));
        var ads = O("Ads", hg, 0, -2);
        sh.ads = B(ads);
        Btn("RemoveAds", ads, 0, 0, (A.DISABLE_ADS, "db_remove_ads"));
        Btn("RemoveAds6", ads, 0, -2, (A.DISABLE_ADS, "db_remove_ads_6"));
        Btn("RemoveAdsForever", ads, 0, -4, (A.DISABLE_ADS, "db_remove_ads_permanently"));
        Btn("Restore", hg, 0, -8, (A.RESTORE_PURCHASES, ""));

        // Awards
        var aw = Scr<AwardsScreen>("Awards");
        var wg = aw.gameObject;
        Back(wg);
        var al = O("AnchorLeft", wg).AddComponent<Anchor>();
        (al.position, al.horizontalOnly) = (Anchor.Position.LEFT, true);
        var ar = O("AnchorRight", wg).AddComponent<Anchor>();
        (ar.position, ar.horizontalOnly) = (Anchor.Position.RIGHT, true);
        (aw.anchorLeft, aw.anchorRight) = (al.transform, ar.transform);
        aw.scroller = List("List", wg, -5.4f, 6.5f, 0);
        // The list sits at x = -5.4, so a header at local x = 5.4 lands at x = 0 on the screen.
        var hd = O("Header", aw.scroller.gameObject, 5.4f, 0, 0, false).AddComponent<AwardScreenHeader>();
        hd.label = Txt("Label", hd.gameObject, "");
        hd.capLeft = Img("CapLeft", hd.gameObject, "header_cap", -5, 0);
        hd.capRight = Img("CapRight", hd.gameObject, "header_cap", 5, 0);
        hd.fill = Img("Fill", hd.gameObject, "header_fill", -5, 0);
        aw.headerTemplate = hd;
        // The award template is created under the list, then hidden.
        aw.template = Btn("Award", aw.scroller.gameObject, 0, 0, (A.MESSAGE_UPWARDS, "ShowAward"));
        aw.template.gameObject.SetActive(false);

        // Leaderboards
        var lb = Scr<LeaderboardsScreen>("Leaderboards");
        var bg = lb.gameObject;
        Back(bg);
        Btn("PlayGames", bg, 4, 8.8f, (A.SHOW_LEADERBOARDS, ""));
        lb.scores = new List<ScoreItem>();
        lb.scroller = List("List", bg, 0, 6, 0);
        var lr = O("Row", lb.scroller.gameObject, 0, 0, 0, false).AddComponent<LeaderboarsScoreItem>();
        var lrg = lr.gameObject;
        (lr.startY, lr.maxY) = (6.5f, 8);
        (lr.capNormal, lr.capMe, lr.fillNormal, lr.fillMe) = (S("cap_normal"), S("cap_me"), S("fill_normal"), S("fill_me"));
        lr.capLeft = Img("CapLeft", lrg, "cap_normal", -5, 0);
        lr.capRight = Img("CapRight", lrg, "cap_normal", 5, 0);
        lr.fill = Img("Fill", lrg, "fill_normal", -5, 0);
        lr.lblCount = Txt("Rank", lrg, "", -4.5f, 0);
        lr.avatar = Img<AvatarLoader>("Avatar", lrg, "avatar1", -3.5f, 0);
        lr.flag = Img("Flag", lrg, "us", -2.5f, 0);
        lr.lblUsername = Txt("Name", lrg, "", 0, 0);
        lr.lblScore = Num("Score", lrg, 4.5f, 0, digitsComma);
        lb.template = lr;

        // Thirteen screens, in creation order: Home, SongSelect, SongDetails, SongLoaded, Results,
        // GameOver, Settings, SelectAvatar, SelectCountry, Sync, Shop, Awards, Leaderboards.
        mm.screens = screens.ToArray();
    }

    // ---- helpers ----
    static string[] Lines(string file)
    {
        // Reads root/Data/file. Lines that are empty or only spaces are removed, and a missing
        // file gives an empty array instead of an exception.
        string p = Path.Combine(root, "Data", file);
        return File.Exists(p) ? File.ReadAllLines(p).Where(l => l.Trim() != "").ToArray() : new string[0];
    }

    static Sprite S(string name)
    {
        // The null check uses Unity's overloaded equality, so a destroyed cached sprite counts as
        // missing and is created again.
        if (sprites.TryGetValue(name, out var s) && s != null) return s;
        // The blank texture is created once and shared by every sprite.
        if (blank == null) blank = new Texture2D(64, 64);
        // Each sprite covers the whole 64×64 texture, with its pivot at the centre.
        s = Sprite.Create(blank, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        s.name = name;
        return sprites[name] = s;
    }

    /// <summary>
    /// Mono audio at 44100 samples per second, so the length is 44100 × seconds samples. For
    /// example, 60 seconds gives 2,646,000 samples.
    /// </summary>
    static AudioClip Clip(string name, int seconds) => AudioClip.Create(name, 44100 * seconds, 1, 44100, false);

    /// <summary>
    /// The parent is set before the position, so x, y and z are relative to the parent.
    /// Deactivation comes last.
    /// </summary>
    static GameObject O(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Returns the object's existing BaseClass if it has one; otherwise it adds one.
    /// </summary>
    static BaseClass B(GameObject go) => go.GetComponent<BaseClass>() ?? go.AddComponent<BaseClass>();

    static GameObject SprO(string name, GameObject p, string sprite, float x = 0, float y = 0, bool active = true)
    {
        var go = O(name, p, x, y, 0, active);
        // A null sprite name leaves the renderer empty instead of creating a sprite.
        go.AddComponent<SpriteRenderer>().sprite = sprite == null ? null : S(sprite);
        return go;
    }

    static BaseClass Img(string name, GameObject p, string sprite, float x = 0, float y = 0, bool active = true) =>
        SprO(name, p, sprite, x, y, active).AddComponent<BaseClass>();

    static T Img<T>(string name, GameObject p, string sprite, float x = 0, float y = 0, bool active = true) where T : Component =>
        SprO(name, p, sprite, x, y, active).AddComponent<T>();

    static TextMesh Txt(string name, GameObject p, string text, float x = 0, float y = 0)
    {
        var go = O(name, p, x, y);
        go.AddComponent<MeshRenderer>();
        var t = go.AddComponent<TextMesh>();
        (t.text, t.characterSize, t.anchor) = (text, 0.5f, TextAnchor.MiddleCenter);
        return t;
    }

    static SmartTextMesh Smart(string name, GameObject p, float width, float x, float y)
    {
        var s = Txt(name, p, "", x, y).gameObject.AddComponent<SmartTextMesh>();
        s.MaxWidth = width;
        return s;
    }

    static TextMesh Trunc(string name, GameObject p, float x, float y)
    {
        var t = Txt(name, p, "", x, y);
        t.gameObject.AddComponent<TruncateText>().MaxWidth = 2;
        return t;
    }

    static MyButton.ActionInfo[] Acts((A a, string p)[] acts) =>
        acts.Select(a => new MyButton.ActionInfo { action = a.a, parameter = a.p }).ToArray();

    /// <summary>
    /// The sprite name comes from the button name. For example, "Play" gives "button_play". The 2D
    /// collider makes the button clickable, and the actions are stored in the order they are
    /// passed.
    /// </summary>
    static MyButton Btn(string name, GameObject p, float x, float y, params (A a, string p)[] acts)
    {
        var go = SprO(name, p, "button_" + name.ToLower(), x, y);
        go.AddComponent<BoxCollider2D>();
        var b = go.AddComponent<MyButton>();
        b.actions = Acts(acts);
        return b;
    }

    static SpriteLabel Num(string name, GameObject p, float x, float y, Sprite[] d)
    {
        var l = O(name, p, x, y).AddComponent<SpriteLabel>();
        // The digit template child starts with the "0" sprite, and d supplies the digit sprites.
        l.original = Img("Digit", l.gameObject, "0");
        l.digits = d;
        return l;
    }

    static BaseClass[] Pips(GameObject p, float y) =>
        Enumerable.Range(0, 5).Select(i => Img("Pip" + (i + 1), p, "pip_easy", 1 + i * 0.5f, y)).ToArray();

    static ProgressBar Bar(string name, GameObject p, float x, float y)
    {
        var b = O(name, p, x, y).AddComponent<ProgressBar>();
        var g = b.gameObject;
        // The bar pieces are offset in x: the middle at 0.16, the right end at 0.32, and the
        // background end at 10.
        b.bgMid = Img("BgMid", g, "bar_bg", 0.16f, 0);
        b.bgRight = Img("BgRight", g, "bar_bg_end", 10, 0);
        b.left = Img("Left", g, "bar_end");
        b.mid = Img("Mid", g, "bar_mid", 0.16f, 0);
        b.right = Img("Right", g, "bar_end", 0.32f, 0);
        return b;
    }

    static Scroller List(string name, GameObject p, float x, float y, float height, bool active = true)
    {
        var s = O(name, p, x, y, 0, active).AddComponent<Scroller>();
        // This default hit area applies to every list unless a caller replaces it, as SongDetails
        // does.
        s.hitArea = new Rect(-5.4f, 1, 10.8f, 16);
        s.height = height;
        return s;
    }

    static Slider Sld(string name, GameObject p, float y)
    {
        var s = Img<Slider>(name, p, "slider_track", 0, y);
        s.knob = Img<SliderKnob>("Knob", s.gameObject, "slider_knob");
        s.knob.gameObject.AddComponent<BoxCollider2D>();
        // Uses camB from Build, so this helper only works after Build has created the main camera.
        s.knob.cam = camB;
        return s;
    }
}
