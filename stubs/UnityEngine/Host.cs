// The host of the Unity stand-in (not a Unity API): runs the scene and frames and feeds input, for the
// start program and the tests. Single-threaded and deterministic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Every Debug.Log/LogWarning/LogError/LogException message.</summary>
        public static List<string> logs = new List<string>();
        /// <summary>URLs given to Application.OpenURL.</summary>
        public static List<string> opened = new List<string>();
        /// <summary>When set, log messages are not printed to the console.</summary>
        public static bool quiet;
        /// <summary>When set, internetReachability is NotReachable and http(s) requests fail.</summary>
        public static bool offline;
        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested;
        static Action build;

        internal static void Log(string message, Exception e)
        {
            logs.Add(message);
            if (!quiet) Console.WriteLine(e == null ? message : message + Environment.NewLine + e.StackTrace);
        }

        public static void Setup(string dataDir, string packagePath, string streamingAssetsPath)
        {
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = dataDir;
            Application.dataPath = packagePath;
            Application.streamingAssetsPath = streamingAssetsPath;
            PlayerPrefs.Load(Path.Combine(dataDir, "playerprefs.txt"));
            ResetState();
        }

        static void ResetState()
        {
            Engine.ResetTime();
            Input.Reset();
            GUI.Reset();
            UI.InputField.Reset();
            Screen.width = heldW = 1080;
            Screen.height = heldH = 1920;
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = true;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Random.rng = new System.Random(1234);
            offline = quitRequested = false;
        }

        public static void RegisterScene(Action build) => Host.build = build;

        /// <summary>Runs the build; then serialization defaults and Awake/OnEnable for the new objects, in creation order.</summary>
        public static void LoadScene()
        {
            if (build == null) return;
            var list = Engine.building = new List<GameObject>();
            try { build(); }
            finally { Engine.building = null; }
            Engine.Loaded(list);
        }

        /// <summary>One frame of 1/60 s: Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame destroys and level load.</summary>
        public static void Frame() { Turn(false); Engine.Frame(); }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds * 60); i < n; i++) Frame();
        }

        public static void SetKey(KeyCode key, bool down) => Input.Set(key, down);

        /// <summary>The object's screen point: its renderer's bounds centre (else its position) through the
        /// first camera that has it on screen, Camera.main first (else Camera.main anyway).</summary>
        static Vector3 ScreenPoint(GameObject go)
        {
            var r = go.GetComponent<Renderer>();
            var w = r != null ? r.bounds.center : go.transform.position;
            var main = Camera.main;
            var cams = new List<Camera>();
            if (main != null) cams.Add(main);
            foreach (var g in Engine.objects)
                if (g.activeInHierarchy) { var c = g.GetComponent<Camera>(); if (c != null && c.enabled && c != main) cams.Add(c); }
            foreach (var c in cams)
            {
                var s = c.WorldToScreenPoint(w);
                if (s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height) return new Vector3(s.x, s.y, 0);
            }
            return main != null ? main.WorldToScreenPoint(w) : w;
        }

        static bool Usable(GameObject go, string what)
        {
            if (go != null && go.activeInHierarchy) return true;
            Log("Host: " + what + " ignored, object " + (go == null ? "missing" : go.name + " inactive"), null);
            return false;
        }

        /// <summary>Mouse (and touch) down on the object, OnMouseDown, one frame, OnMouseUp and OnMouseUpAsButton, release.</summary>
        public static void Click(GameObject go)
        {
            if (!Usable(go, "click")) return;
            Input.mousePosition = ScreenPoint(go);
            Input.Set(KeyCode.Mouse0, true);
            Engine.Send(go, "OnMouseDown");
            Frame();
            Engine.Send(go, "OnMouseUp");
            Engine.Send(go, "OnMouseUpAsButton");
            Input.Set(KeyCode.Mouse0, false);
        }

        /// <summary>Mouse down on the object, OnMouseDown, one frame, then 5 frames moving by (dx, dy) screen
        /// pixels in steps, each after OnMouseDrag, then OnMouseUp and release.</summary>
        public static void Drag(GameObject go, float dx, float dy)
        {
            if (!Usable(go, "drag")) return;
            var p = ScreenPoint(go);
            Input.mousePosition = p;
            Input.Set(KeyCode.Mouse0, true);
            Engine.Send(go, "OnMouseDown");
            Frame();
            for (int i = 1; i <= 5; i++)
            {
                Input.mousePosition = p + new Vector3(dx * i / 5, dy * i / 5, 0);
                Engine.Send(go, "OnMouseDrag");
                Frame();
            }
            Engine.Send(go, "OnMouseUp");
            Input.Set(KeyCode.Mouse0, false);
        }

        /// <summary>Into the object's UI.InputField (text set, focused until the end of the next frame), or else
        /// into the IMGUI TextField a script of the object draws in the next OnGUI pass.</summary>
        public static void Type(GameObject go, string text)
        {
            if (go == null) { Log("Host: type ignored, object missing", null); return; }
            var f = go.GetComponent<UI.InputField>();
            if (f != null) { f.Type(text); return; }
            GUI.typeTarget = go;
            GUI.typeText = text;
        }

        public static void PressGui(string label) => GUI.press = label;

        /// <summary>The phone is held at width x height; the screen turns with it only as far as
        /// Screen.orientation and the autorotate flags allow (checked again every frame).</summary>
        public static void SetScreen(int width, int height) { heldW = width; heldH = height; Turn(true); }

        static int heldW, heldH;

        static void Turn(bool tell)
        {
            var o = Screen.orientation;
            bool land = heldW > heldH, ok = o == ScreenOrientation.AutoRotation
                ? (land ? Screen.autorotateToLandscapeLeft || Screen.autorotateToLandscapeRight : Screen.autorotateToPortrait || Screen.autorotateToPortraitUpsideDown)
                : land == (o == ScreenOrientation.LandscapeLeft || o == ScreenOrientation.LandscapeRight);
            (Screen.width, Screen.height) = ok ? (heldW, heldH) : (heldH, heldW);
            if (!ok && tell) Log("Host: screen stays " + Screen.width + "x" + Screen.height + ", orientation locked", null);
        }

        /// <summary>By path "Root/Child/Grandchild", active or not; "Child#2" is the second active Child.</summary>
        public static GameObject Find(string path) => Engine.FindPath(path);

        /// <summary>One line per object active in the hierarchy: its path, then ` "text"` of a TextMesh or
        /// ` [sprite name]` of a SpriteRenderer (when the renderer is enabled); newlines shown as \n.</summary>
        public static string Look()
        {
            var sb = new StringBuilder();
            foreach (var g in Engine.objects.ToArray()) if (g.tr._parent == null && g.activeInHierarchy) Look(g, g.name, sb);
            return sb.ToString();
        }

        static void Look(GameObject g, string path, StringBuilder sb)
        {
            sb.Append(path);
            var r = g.GetComponent<Renderer>();
            bool shown = r == null || r.enabled;
            var tm = g.GetComponent<TextMesh>();
            var sr = g.GetComponent<SpriteRenderer>();
            if (tm != null && shown) sb.Append(" \"").Append((tm.text ?? "").Replace("\r", "").Replace("\n", "\\n")).Append('"');
            else if (sr != null && shown && sr.sprite != null) sb.Append(" [").Append(sr.sprite.name).Append(']');
            sb.Append('\n');
            foreach (var ch in g.tr.children) if (ch.go.selfActive) Look(ch.go, path + "/" + ch.go.name, sb);
        }

        /// <summary>OnApplicationQuit to every enabled script on an active object, then PlayerPrefs.Save.</summary>
        public static void Quit()
        {
            foreach (var m in Engine.behaviours.ToArray()) if (m.live && !m.dead) Engine.Call(m, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Destroys everything without messages and clears the scene, logs and all engine state.</summary>
        public static void TearDown()
        {
            Engine.Reset();
            build = null;
            PlayerPrefs.Clear();
            logs.Clear();
            opened.Clear();
            ResetState();
        }
    }
}
