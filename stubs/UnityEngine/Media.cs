// Stand-in for Unity's renderers, sprites, textures, text, lights, animator, colliders, audio, camera,
// IMGUI and UnityEngine.UI.InputField: they keep their values and draw or play nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>No culling: visible while enabled, once drawn since the object became active.</summary>
        public bool isVisible => enabled && go.visible;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    /// <summary>Bounds: the sprite's rect / pixelsPerUnit around its pivot, at the world position, times the world scale.</summary>
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var b = sprite.bounds;
                var s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(s, b.center), Abs(Vector3.Scale(s, b.size)));
            }
        }
    }

    /// <summary>The renderer of a TextMesh; its bounds are the text's.</summary>
    public sealed class MeshRenderer : Renderer
    {
        public override Bounds bounds => GetComponent<TextMesh>()?.Measure() ?? base.bounds;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    /// <summary>No font here. Bounds: em = (fontSize, or 13 when 0) * characterSize * 0.1 world units;
    /// width = 0.5 em * characters of the longest line * |world scale x|; height = em * lines * |world scale y|;
    /// placed around the position by the anchor.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public float characterSize { get; set; } = 1;
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public Color color { get; set; } = Color.white;
        internal Bounds Measure()
        {
            var lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = Math.Max(longest, l.TrimEnd('\r').Length);
            float em = (fontSize > 0 ? fontSize : 13) * characterSize * 0.1f;
            var s = transform.lossyScale;
            float w = Math.Abs(0.5f * em * longest * s.x), h = Math.Abs(em * lines.Length * s.y);
            int col = (int)anchor % 3, row = (int)anchor / 3;
            var p = transform.position;
            return new Bounds(new Vector3(p.x + (0.5f - col * 0.5f) * w, p.y + (row * 0.5f - 0.5f) * h, p.z), new Vector3(w, h, 0));
        }
    }

    /// <summary>A blank sprite (no Sprite.Create) is 100x100 px at 100 px per unit: 1x1 world unit, pivot centred.</summary>
    public sealed class Sprite : Object
    {
        internal Sprite() { }
        internal Texture2D texture;
        internal Rect rect = new Rect(0, 0, 100, 100);
        internal Vector2 pivot = new Vector2(50, 50); // pixels from the rect's lower left
        internal float pixelsPerUnit = 100;
        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        /// <summary>pivot is normalized (0.5, 0.5 = centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        internal byte[] png;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>The PNG it was loaded from, or a blank PNG of its size.</summary>
        public byte[] EncodeToPNG() => png ?? Png.Blank(width, height);
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
    }

    /// <summary>Remembers the last state played.</summary>
    public sealed class Animator : Behaviour
    {
        public int playedState { get; private set; }
        public static int StringToHash(string name)
        {
            int h = 17;
            foreach (char c in name) h = h * 31 + c;
            return h;
        }
        public void Play(string stateName) => Play(StringToHash(stateName));
        public void Play(int stateNameHash) => playedState = stateNameHash;
    }

    public class Collider : Component { public bool enabled { get; set; } = true; }
    public sealed class BoxCollider : Collider { }
    public class Collider2D : Behaviour { }
    public sealed class BoxCollider2D : Collider2D { }
    public sealed class Rigidbody2D : Component { }

    /// <summary>A clip's length; mp3 data is measured with NLayer.</summary>
    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) =>
            Create(name, lengthSamples, channels, frequency, stream);
        internal static AudioClip FromMp3(string name, byte[] data)
        {
            try
            {
                using (var f = new NLayer.MpegFile(new MemoryStream(data)))
                {
                    float len = (float)f.Duration.TotalSeconds;
                    return new AudioClip { name = name, length = len, channels = f.Channels, frequency = f.SampleRate, samples = (int)(len * f.SampleRate) };
                }
            }
            catch (Exception) { return new AudioClip { name = name }; }
        }
    }

    /// <summary>time runs with real frame time while playing (after a PlayDelayed delay); a clip that
    /// reaches its end stops (time back to 0) unless it loops. Deactivating the object stops it.</summary>
    public sealed class AudioSource : Behaviour
    {
        AudioClip _clip;
        float _time, delay;
        bool playing;
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying => playing;
        public AudioClip clip { get => _clip; set { _clip = value; playing = false; _time = 0; } }
        public float time { get => _time; set => _time = _clip == null ? 0 : Mathf.Max(0, Mathf.Min(value, _clip.length)); }
        public void Play() { if (_clip == null) return; if (playing) _time = 0; playing = true; delay = 0; }
        public void PlayDelayed(float delay) { if (_clip == null) return; playing = true; _time = 0; this.delay = delay; }
        public void Stop() { playing = false; _time = 0; delay = 0; }
        public void Pause() => playing = false;
        internal void Advance(float dt)
        {
            if (!playing || !enabled || !go.activeInHierarchy) return;
            if (_clip == null) { playing = false; return; }
            if (delay > 0) { delay -= dt; if (delay >= 0) return; dt = -delay; delay = 0; }
            _time += dt;
            if (_time >= _clip.length)
            {
                if (loop && _clip.length > 0) _time %= _clip.length;
                else { playing = false; _time = 0; }
            }
        }
    }

    /// <summary>Orthographic math around the camera's position (rotation ignored, also for perspective
    /// cameras); the view is 2*orthographicSize high and aspect times as wide, mapped onto the Screen.</summary>
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        public float fieldOfView { get; set; } = 60;
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var g in Engine.objects)
                    if (g.tag == "MainCamera" && g.activeInHierarchy) { var c = g.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
                return null;
            }
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / (orthographicSize * aspect) * Screen.width / 2f + Screen.width / 2f,
                (p.y - c.y) / orthographicSize * Screen.height / 2f + Screen.height / 2f, p.z - c.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            return new Vector3(c.x + (s.x - Screen.width / 2f) / (Screen.width / 2f) * orthographicSize * aspect,
                c.y + (s.y - Screen.height / 2f) / (Screen.height / 2f) * orthographicSize, c.z + s.z);
        }
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), new Vector3(0, 0, 1));
    }

    [Serializable]
    public class GUIStyle
    {
        public int fontSize;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle textField = new GUIStyle();
    }

    /// <summary>IMGUI answering the host: a Button whose label Host.PressGui named returns true once in the
    /// next OnGUI pass; a TextField drawn by a script on the object Host.Type named returns the typed text
    /// and its control (SetNextControlName) holds the focus for that frame.</summary>
    public static class GUI
    {
        internal static string press, typeText, nextName = "", focused = "";
        internal static GameObject typeTarget;
        static int focusFrame;
        internal static void Reset() { press = typeText = null; typeTarget = null; nextName = focused = ""; }
        internal static void BeginPass() { if (focused != "" && focusFrame < Time.frameCount) focused = ""; }
        internal static void EndPass() { press = typeText = null; typeTarget = null; }
        public static bool Button(Rect position, string text)
        {
            if (press == null || text != press) return false;
            press = null;
            return true;
        }
        public static void SetNextControlName(string name) => nextName = name;
        public static string GetNameOfFocusedControl() => focused;
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            string name = nextName;
            nextName = "";
            var m = Engine.current;
            if (typeText != null && m != null && m.go == typeTarget)
            {
                text = typeText.Length > maxLength ? typeText.Substring(0, maxLength) : typeText;
                typeText = null;
                focused = name;
                focusFrame = Time.frameCount;
            }
            return text;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Takes text typed by the host; focused from Host.Type until the end of the next frame.</summary>
    public class InputField : Behaviour
    {
        static readonly List<InputField> focusedFields = new List<InputField>();
        int focusFrame;
        public string text { get; set; } = "";
        public bool isFocused { get; private set; }
        internal void Type(string t)
        {
            text = t;
            isFocused = true;
            focusFrame = Time.frameCount;
            focusedFields.Add(this);
        }
        internal static void EndFrame()
        {
            foreach (var f in focusedFields.ToArray())
                if (Time.frameCount > f.focusFrame) { f.isFocused = false; focusedFields.Remove(f); }
        }
        internal static void Reset() => focusedFields.Clear();
    }
}
