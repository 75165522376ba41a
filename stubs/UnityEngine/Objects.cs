// Stand-in for Unity's object model: Object (a destroyed object equals null), GameObject, Component,
// Transform (no rotation applied), Behaviour, MonoBehaviour (messages found by reflection, coroutines),
// editor-style serialization defaults, Instantiate, Destroy, DontDestroyOnLoad and script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type type) { m_Type0 = type; } }

    public class Object
    {
        static int ids;
        internal int id = ++ids;
        internal bool dead;
        string _name = "";
        internal void NewId() => id = ++ids;
        internal Object Clone() => (Object)MemberwiseClone();
        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => id;
        static bool Null(Object o) => (object)o == null || o.dead;
        public static bool operator ==(Object a, Object b) => Null(a) || Null(b) ? Null(a) && Null(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Null(o);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && dead;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public static Object Instantiate(Object original) => Engine.Instantiate(original);
        public static void Destroy(Object obj) { if (!Null(obj) && !Engine.toDestroy.Contains(obj)) Engine.toDestroy.Add(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go == null) return;
            var t = go.tr;
            while (t._parent != null) t = t._parent;
            t.go.persistent = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal Transform tr;
        internal readonly List<Component> comps = new List<Component>();
        internal bool selfActive = true, held, persistent, visible;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            if (Engine.building != null) { held = true; Engine.building.Add(this); }
            tr = new Transform();
            Engine.Attach(this, tr);
        }
        public Transform transform => tr;
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && !dead && (tr._parent == null || tr._parent.go.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            Engine.ActiveChanged(this, was);
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.Add(this, type);
        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t && !c.dead) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (!c.dead && type.IsInstanceOfType(c)) return c;
            return null;
        }
        /// <summary>To every script of the object, enabled or not; nothing for an inactive object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (activeInHierarchy && !Engine.Send(this, methodName, value)) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null)
        {
            bool any = false;
            for (var t = tr; t != null; t = t._parent) any |= Engine.Send(t.go, methodName, value);
            if (!any) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>By name, or by path "A/B" from a root; active objects only.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/")) { var g = Engine.FindPath(name.TrimStart('/')); return g != null && g.activeInHierarchy ? g : null; }
            foreach (var g in Engine.objects) if (!g.dead && g.name == name && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
        public void SendMessageUpwards(string methodName, object value = null) => go.SendMessageUpwards(methodName, value);
        public Renderer renderer => GetComponent<Renderer>();
        public Light light => GetComponent<Light>();
        public Camera camera => GetComponent<Camera>();
        public Collider collider => GetComponent<Collider>();
        public Collider2D collider2D => GetComponent<Collider2D>();
        public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
        public AudioSource audio => GetComponent<AudioSource>();
    }

    /// <summary>Position and scale follow the parent chain; rotation is stored only.</summary>
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }
        internal Transform() { }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == _parent) return;
            for (var t = p; t != null; t = t._parent) if (t == this) return;
            Vector3 pos = position, scale = lossyScale, rot = eulerAngles;
            bool was = go.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                localScale = p == null ? scale : Div(scale, p.lossyScale);
                eulerAngles = rot;
            }
            if (was != go.activeInHierarchy) Engine.ActiveChanged(go, was);
        }
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Vector3 eulerAngles
        {
            get => _parent == null ? localEulerAngles : _parent.eulerAngles + localEulerAngles;
            set => localEulerAngles = _parent == null ? value : value - _parent.eulerAngles;
        }
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Div(p - position, lossyScale);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour m) Engine.EnabledChanged(m); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
        public void StopAllCoroutines() => Engine.StopRoutines(this);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner; internal IEnumerator it; internal object wait; internal float until; internal int frame; internal bool done;
    }

    /// <summary>The object world: lifecycle messages, coroutines, serialization, cloning, destroying.</summary>
    internal static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<AudioSource> audios = new List<AudioSource>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static List<GameObject> building;
        internal static MonoBehaviour current;
        internal static bool loadPending;
        static readonly Dictionary<(Type, string), (MethodInfo mi, Type arg)> methods = new Dictionary<(Type, string), (MethodInfo, Type)>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void Reset()
        {
            foreach (var g in objects) { g.dead = true; foreach (var c in g.comps) c.dead = true; }
            objects.Clear(); behaviours.Clear(); audios.Clear(); routines.Clear(); toDestroy.Clear();
            building = null; current = null; loadPending = false;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.comps.Add(c);
            if (c is MonoBehaviour m) behaviours.Add(m);
            if (c is AudioSource a) audios.Add(a);
        }

        internal static Component Add(GameObject go, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(r.m_Type0) == null) Add(go, r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (!go.held && c is MonoBehaviour m)
            {
                Defaults(m, type, 0);
                if (go.activeInHierarchy) Wake(m);
            }
            return c;
        }

        // ---- messages ----
        /// <summary>The first method of that name with at most one parameter, walking up from the script's
        /// class (a derived class's method hides the base's), whatever its access.</summary>
        static (MethodInfo mi, Type arg) Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; found.mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(All))
                {
                    var ps = mi.GetParameters();
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && ps.Length <= 1 && (found.mi == null || ps.Length == 0))
                        found = (mi, ps.Length == 1 ? ps[0].ParameterType : null);
                }
            return methods[(type, name)] = found;
        }

        internal static bool Call(MonoBehaviour m, string name, object arg = null)
        {
            var (mi, pt) = Method(m.GetType(), name);
            if (mi == null) return false;
            var prev = current;
            current = m;
            try
            {
                var args = pt == null ? null : new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                if (mi.Invoke(m, args) is IEnumerator e) m.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (ArgumentException ex) { Debug.LogException(ex); }
            finally { current = prev; }
            return true;
        }

        /// <summary>Sends to every script on an active object, enabled or not.</summary>
        internal static bool Send(GameObject go, string name, object arg = null)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour m && !m.dead) any |= Call(m, name, arg);
            return any;
        }

        static void Wake(MonoBehaviour m)
        {
            if (m.dead) return;
            if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
            if (m.enabled && !m.live && !m.dead && m.go.activeInHierarchy) { m.live = true; Call(m, "OnEnable"); }
        }

        /// <summary>The object has just become active in the hierarchy: Awake/OnEnable, then its active children.</summary>
        internal static void Activate(GameObject go, bool children = true)
        {
            if (go.held || go.dead) return;
            foreach (var c in go.comps.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour m) Wake(m);
            }
            if (children)
                foreach (var ch in go.tr.children.ToArray())
                    if (ch.go.selfActive && go.activeInHierarchy) Activate(ch.go);
        }

        /// <summary>The object has just become inactive: OnDisable, its coroutines stop, its audio stops,
        /// OnBecameInvisible, then its children.</summary>
        static void Deactivate(GameObject go)
        {
            if (go.held) return;
            foreach (var c in go.comps.ToArray())
            {
                if (c is MonoBehaviour m)
                {
                    StopRoutines(m);
                    if (m.live) { m.live = false; Call(m, "OnDisable"); }
                }
                else if (c is AudioSource a) a.Stop();
            }
            if (go.visible) { go.visible = false; Send2(go, "OnBecameInvisible"); }
            foreach (var ch in go.tr.children.ToArray()) if (ch.go.selfActive) Deactivate(ch.go);
        }

        static void Send2(GameObject go, string name)
        {
            foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour m && !m.dead) Call(m, name);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static void EnabledChanged(MonoBehaviour m)
        {
            if (!m.awoken || m.dead || m.go.held || !m.go.activeInHierarchy) return;
            if (m.enabled && !m.live) { m.live = true; Call(m, "OnEnable"); }
            else if (!m.enabled && m.live) { m.live = false; Call(m, "OnDisable"); }
        }

        /// <summary>After the scene build: serialization defaults, then Awake/OnEnable in creation order.</summary>
        internal static void Loaded(List<GameObject> list)
        {
            foreach (var g in list) g.held = false;
            foreach (var g in list) foreach (var c in g.comps) if (c is MonoBehaviour m) Defaults(m, m.GetType(), 0);
            foreach (var g in list) if (!g.dead && g.activeInHierarchy) Activate(g, false);
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour m, IEnumerator e)
        {
            if (m.dead || !m.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + m.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = m, it = e };
            Step(co);
            if (!co.done) routines.Add(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            var prev = current;
            current = co.owner;
            bool more = false;
            try { more = co.it.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { current = prev; }
            if (!more)
            {
                co.done = true;
                foreach (var p in routines.ToArray()) if (p.wait == co && !p.done) Step(p);
                return;
            }
            co.wait = co.it.Current;
            co.frame = Time.frameCount;
            if (co.wait is WaitForSeconds w) co.until = Time.time + w.seconds;
        }

        internal static void StopRoutines(MonoBehaviour m)
        {
            foreach (var co in routines) if (co.owner == (object)m) co.done = true;
        }

        static void RunRoutines()
        {
            foreach (var co in routines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.dead || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                bool ready = co.wait is Coroutine c ? c.done
                    : co.wait is WaitForSeconds ? Time.frameCount > co.frame && Time.time >= co.until
                    : Time.frameCount > co.frame;
                if (ready) Step(co);
            }
            routines.RemoveAll(c => c.done);
        }

        // ---- frame ----
        static double time, realTime;
        internal static void ResetTime() { time = realTime = 0; Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0; Time.frameCount = 0; Time.timeScale = 1; }

        internal static void Frame()
        {
            const float dt = 1f / 60f;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            time += dt * (double)Time.timeScale;
            realTime += dt;
            Time.time = (float)time;
            Time.realtimeSinceStartup = (float)realTime;
            Input.BeginFrame();
            foreach (var a in audios.ToArray()) if (!a.dead) a.Advance(dt);
            foreach (var m in behaviours.ToArray())
                if (m.live && !m.started && !m.dead) { m.started = true; Call(m, "Start"); }
            Pass("Update");
            RunRoutines();
            Pass("LateUpdate");
            Render();
            GUI.BeginPass();
            Pass("OnGUI");
            GUI.EndPass();
            Input.EndFrame();
            EndOfFrame();
            UI.InputField.EndFrame();
        }

        /// <summary>Rendering: OnBecameVisible to each active object with a Renderer drawn for the first time
        /// since it became active (no culling here).</summary>
        static void Render()
        {
            foreach (var go in objects.ToArray())
                if (!go.visible && go.activeInHierarchy && go.GetComponent<Renderer>() != null) { go.visible = true; Send(go, "OnBecameVisible"); }
        }

        static void Pass(string name)
        {
            foreach (var m in behaviours.ToArray()) if (m.live && m.started && !m.dead) Call(m, name);
        }

        internal static void EndOfFrame()
        {
            Flush();
            if (loadPending)
            {
                loadPending = false;
                foreach (var g in objects.ToArray()) if (g.tr._parent == null && !g.persistent) Kill(g);
                Host.LoadScene();
                Flush();
            }
        }

        static void Flush()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var o in list) Kill(o);
            }
        }

        static void Kill(Object o)
        {
            if (o.dead) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                KillTree(go);
                go.tr._parent?.children.Remove(go.tr);
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                if (c is MonoBehaviour m)
                {
                    StopRoutines(m);
                    if (m.live) { m.live = false; Call(m, "OnDisable"); }
                    if (m.awoken) Call(m, "OnDestroy");
                    behaviours.Remove(m);
                }
                if (c is AudioSource a) audios.Remove(a);
                c.go.comps.Remove(c);
                c.dead = true;
            }
            else o.dead = true;
        }

        static void KillTree(GameObject go)
        {
            foreach (var c in go.comps.ToArray())
            {
                if (c is MonoBehaviour m) { StopRoutines(m); if (m.awoken) Call(m, "OnDestroy"); behaviours.Remove(m); }
                if (c is AudioSource a) audios.Remove(a);
                c.dead = true;
            }
            foreach (var ch in go.tr.children.ToArray()) KillTree(ch.go);
            go.dead = true;
            objects.Remove(go);
        }

        /// <summary>By path; a part written NAME#N is the N-th active object named NAME at that level (from 1).</summary>
        internal static GameObject FindPath(string path) => Down(null, path.Split('/'), 0);

        static GameObject Down(GameObject g, string[] parts, int i)
        {
            if (i == parts.Length) return g;
            var level = g == null ? objects.Where(o => o.tr._parent == null) : g.tr.children.Select(c => c.go);
            string name = parts[i];
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int n))
            {
                name = name.Substring(0, hash);
                level = level.Where(o => o.selfActive && o.name == name).Skip(n - 1).Take(1);
            }
            foreach (var o in level.ToArray())
                if (o.name == name) { var r = Down(o, parts, i + 1); if (r != null) return r; }
            return null;
        }

        // ---- serialization ----
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsUserClass(Type t) =>
            (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !t.IsArray && !t.IsGenericType && !t.IsAbstract
            && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsList(t.GetElementType()) && Serializable(t.GetElementType());
            if (IsList(t)) { var e = t.GetGenericArguments()[0]; return !e.IsArray && !IsList(e) && Serializable(e); }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Assembly == typeof(Object).Assembly) || IsUserClass(t);
        }
        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType);
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(All)) if (Serialized(f)) yield return f;
        }
        static object New(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>Fills serialized fields that are null as the editor would: "" for strings, empty
        /// arrays and lists, a default instance for [Serializable] classes (also for null array elements).</summary>
        static void Defaults(object target, Type type, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Fields(type))
            {
                var ft = f.FieldType;
                var v = f.GetValue(target);
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (IsList(ft)) v = Activator.CreateInstance(ft);
                    else if (IsUserClass(ft) && depth < 7) { v = New(ft); Defaults(v, ft, depth + 1); }
                    if (v != null) f.SetValue(target, v);
                }
                else if (IsUserClass(ft)) { Defaults(v, ft, depth + 1); if (ft.IsValueType) f.SetValue(target, v); }
                else if (v is IList list && (ft.IsArray || IsList(ft)))
                {
                    var et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                    if (!IsUserClass(et)) continue;
                    for (int i = 0; i < list.Count; i++)
                    {
                        var e = list[i] ?? (depth < 7 ? New(et) : null);
                        if (e == null) continue;
                        Defaults(e, et, depth + 1);
                        list[i] = e;
                    }
                }
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var r) ? r : o;
            var t = v.GetType();
            if (t.IsArray)
            {
                var a = (Array)v;
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth), i);
                return n;
            }
            if (IsList(t))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) n.Add(Copy(x, map, depth));
                return n;
            }
            if (IsUserClass(t))
            {
                if (depth > 7) return null;
                var n = New(t);
                CopyFields(v, n, t, map, depth + 1);
                return n;
            }
            return v;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(type)) f.SetValue(dst, Copy(f.GetValue(src), map, depth));
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original)
        {
            var src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                var copy = original.Clone();
                copy.NewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var scripts = new List<MonoBehaviour>();
            var root = Clone(src, null, map, scripts);
            root.name = src.name + "(Clone)";
            root.tr.localPosition = src.tr.position;
            root.tr.localEulerAngles = src.tr.eulerAngles;
            foreach (var m in scripts)
            {
                var n = (MonoBehaviour)map[m];
                CopyFields(m, n, m.GetType(), map, 0);
                Defaults(n, n.GetType(), 0);
            }
            if (!root.held && root.activeInHierarchy) Activate(root);
            return map[original];
        }

        static GameObject Clone(GameObject s, Transform parent, Dictionary<Object, Object> map, List<MonoBehaviour> scripts)
        {
            var g = new GameObject(s.name) { tag = s.tag, selfActive = s.selfActive };
            if (parent != null) { g.tr._parent = parent; parent.children.Add(g.tr); }
            g.tr.localPosition = s.tr.localPosition;
            g.tr.localScale = s.tr.localScale;
            g.tr.localEulerAngles = s.tr.localEulerAngles;
            map[s] = g;
            map[s.tr] = g.tr;
            foreach (var c in s.comps)
            {
                if (c is Transform) continue;
                Component n;
                if (c is MonoBehaviour m) { n = (Component)Activator.CreateInstance(c.GetType(), true); scripts.Add(m); ((Behaviour)n).enabled = m.enabled; }
                else { n = (Component)c.Clone(); n.NewId(); }
                Attach(g, n);
                map[c] = n;
            }
            foreach (var ch in s.tr.children) Clone(ch.go, g.tr, map, scripts);
            return g;
        }
    }
}
