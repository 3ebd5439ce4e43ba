// Stand-in for the Unity player itself (no such class in Unity): the host API that player/ drives (frames, scenes,
// pause, data and resources folders), the world clock, and the runtime behind UnityEngine's objects: registry,
// lifecycle messages, coroutines, timers, destruction, scene loading, serialized-field filling and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public static event Action FrameTick;
        public static float FrameStep { get; set; } = 0.05f;
        public static TextWriter Out { get; set; } = Console.Out;
        public static bool QuitRequested { get; internal set; }
        static string dataPath, resourcesPath;
        public static string DataPath
        {
            get => dataPath ??= Environment.GetEnvironmentVariable("GAME_DATA_DIR") is { Length: > 0 } d ? d
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".movie-studio-idle");
            set => dataPath = value;
        }
        public static string ResourcesPath
        {
            get => resourcesPath ??= Path.Combine(Path.GetDirectoryName(typeof(Engine).Assembly.Location), "Resources");
            set => resourcesPath = value;
        }
        public static IEnumerable<GameObject> Roots => objects.Where(g => !g.m_destroyed && g.transform.m_parent is null).ToArray();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static List<Component> collecting;
        internal static int assetDepth, frameCount, phase;
        internal static bool paused;
        internal static double now;
        static long serial;
        internal static long NextSerial() => ++serial;
        internal static void RemoveRef<T>(List<T> list, T item) { int i = list.FindIndex(e => ReferenceEquals(e, item)); if (i >= 0) list.RemoveAt(i); }
        internal static int RootIndex(GameObject go) => objects.Where(g => g.transform.m_parent is null).ToList().FindIndex(g => ReferenceEquals(g, go));

        // ---- the world clock ----------------------------------------------------------------------------------------
        // The machine's UTC time plus how far the simulated time has run ahead of it (the lead, at least 0). A frame moves
        // it on by its simulated seconds and tells the frame's time while it runs; a wait while paused moves it on by the
        // seconds waited; between them it runs with the machine's clock. It never goes back. The lead is kept in the Parse
        // server's folder (clock.json), so the next run goes on from where this run's clock stood.
        static double? lead;
        static DateTime? frameTime;
        static double Lead => lead ??= (double?)Parse.ParseServer.Read("clock")["lead"] ?? 0;
        public static DateTime WorldClock => frameTime ?? DateTime.UtcNow.AddSeconds(Lead);
        static void KeepClock() => Parse.ParseServer.Write("clock", new JObject { ["lead"] = Lead });

        // ---- frame loop -------------------------------------------------------------------------------------------
        // While paused no frame runs (Time stands still); a wait moves only the world clock.
        public static void Run(float seconds)
        {
            if (paused) lead = Lead + seconds;
            else for (int n = (int)Math.Ceiling(seconds / FrameStep - 1e-3); n > 0 && !QuitRequested; n--) NextFrame();
            KeepClock();
        }

        public static void Frame()
        {
            NextFrame();
            KeepClock();
        }

        static void NextFrame()
        {
            if (paused) return;
            frameTime = WorldClock.AddSeconds(FrameStep);
            frameCount++;
            phase = 0;
            now += FrameStep;
            Time.time = (float)now;
            Time.deltaTime = FrameStep;
            Input.BeginFrame();
            if (pendingScene != null) { var (n, op) = pendingScene.Value; pendingScene = null; LoadNow(n); op.isDone = true; }
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && mb.awoken && mb.enabled && Live(mb)) { mb.started = true; Call(mb, Msgs(mb).Start); }
            foreach (var mb in behaviours.ToArray()) if (mb.started && mb.enabled && Live(mb)) Call(mb, Msgs(mb).FixedUpdate);
            phase = 1;
            Poll(1);
            foreach (var mb in behaviours.ToArray()) if (mb.started && mb.enabled && Live(mb)) Call(mb, Msgs(mb).Update);
            Poll(0);
            foreach (var t in timers.ToArray())
            {
                if (!timers.Contains(t) || t.due > now + 1e-6) continue;
                if (!Alive(t.owner)) { timers.Remove(t); continue; }
                timers.Remove(t);
                Guard(t.act);
            }
            Guard(FrameTick);
            phase = 2;
            Poll(2);
            while (destroyQueue.Count > 0)
            {
                var q = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in q) DestroyNow(o);
            }
            Input.EndFrame();
            lead = Math.Max(0, (frameTime.Value - DateTime.UtcNow).TotalSeconds);
            frameTime = null;
        }

        static void Guard(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList())
                try { d(); } catch (Exception e) { Debug.LogError(e.ToString()); }
        }

        public static void SendPause(bool paused)
        {
            Engine.paused = paused;
            foreach (var mb in behaviours.ToArray())
                if (Live(mb)) Call(mb, paused ? Msgs(mb).OnApplicationFocus : Msgs(mb).OnApplicationPause, false);
            foreach (var mb in behaviours.ToArray())
                if (Live(mb)) Call(mb, paused ? Msgs(mb).OnApplicationPause : Msgs(mb).OnApplicationFocus, true);
        }

        // ---- messages -----------------------------------------------------------------------------------------------
        internal sealed class MessageSet
        {
            public MethodInfo Awake, Start, Update, FixedUpdate, OnEnable, OnDisable, OnDestroy, OnApplicationPause, OnApplicationFocus;
        }
        static readonly Dictionary<Type, MessageSet> messageSets = new Dictionary<Type, MessageSet>();
        static readonly Dictionary<(Type, string, int), MethodInfo> namedMethods = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo Find(Type type, string name, int args)
        {
            if (namedMethods.TryGetValue((type, name, args), out var m)) return m;
            for (var k = type; k != null && k != typeof(MonoBehaviour) && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.ContainsGenericParameters);
            return namedMethods[(type, name, args)] = m;
        }

        internal static MessageSet Msgs(MonoBehaviour mb)
        {
            var t = mb.GetType();
            if (messageSets.TryGetValue(t, out var s)) return s;
            s = new MessageSet();
            foreach (var f in typeof(MessageSet).GetFields())
                f.SetValue(s, Find(t, f.Name, f.Name.StartsWith("OnApplication") ? 1 : 0));
            return messageSets[t] = s;
        }

        internal static void Call(MonoBehaviour mb, MethodInfo m, object arg = null)
        {
            if (m == null) return;
            try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogError((e.InnerException ?? e).ToString()); }
        }

        internal static void Send(MonoBehaviour mb, string method) => Call(mb, Find(mb.GetType(), method, 0));

        // ---- lifecycle ----------------------------------------------------------------------------------------------
        internal static bool Alive(Object o) => Object.Alive(o);
        internal static bool Live(Component c) => !c.m_destroyed && c.m_gameObject is { } g && !g.isAsset && g.activeInHierarchy;

        internal static void Created(Component c)
        {
            if (c.m_gameObject.isAsset) return;
            collecting?.Add(c);
            if (c is not MonoBehaviour mb) return;
            behaviours.Add(mb);
            if (collecting != null) mb.pending = true;
            else if (Live(mb)) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.pending || !Live(mb)) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, Msgs(mb).Awake);
                if (!Live(mb)) return;
            }
            if (mb.enabled && !mb.enabledNow) { mb.enabledNow = true; Call(mb, Msgs(mb).OnEnable); }
        }

        static void Sleep(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            if (!mb.enabledNow) return;
            mb.enabledNow = false;
            Call(mb, Msgs(mb).OnDisable);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || !Live(mb)) return;
            if (mb.enabled && !mb.enabledNow) { mb.enabledNow = true; Call(mb, Msgs(mb).OnEnable); }
            else if (!mb.enabled && mb.enabledNow) { mb.enabledNow = false; Call(mb, Msgs(mb).OnDisable); }
        }

        // Called when go's activeInHierarchy flipped: (de)activates the subtree below it that follows.
        internal static void Propagate(GameObject go, bool active)
        {
            if (go.isAsset || go.m_destroyed || go.activeInHierarchy != active) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) { if (active) Wake(mb); else Sleep(mb); }
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.m_activeSelf) Propagate(ch.gameObject, active);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                if (go.m_destroyed) return;
                if (go.transform.m_parent is { } p) RemoveRef(p.children, go.transform);
                go.transform.m_parent = null;
                Teardown(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c.m_destroyed) return;
                TeardownComponent(c);
                if (c.m_gameObject is { } g) RemoveRef(g.components, c);
            }
            else if (o != null) o.m_destroyed = true;
        }

        static void Teardown(GameObject go)
        {
            foreach (var c in go.components.ToArray()) TeardownComponent(c);
            foreach (var ch in go.transform.children.ToArray()) Teardown(ch.gameObject);
            go.m_destroyed = true;
            RemoveRef(objects, go);
        }

        static void TeardownComponent(Component c)
        {
            if (c is MonoBehaviour mb && !mb.m_destroyed)
            {
                Sleep(mb);
                if (mb.awoken) Call(mb, Msgs(mb).OnDestroy);
                RemoveRef(behaviours, mb);
            }
            c.m_destroyed = true;
        }

        internal static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        internal static IEnumerable<Object> FindObjectsOfType(Type type)
        {
            foreach (var go in objects)
                if (!go.m_destroyed && go.activeInHierarchy)
                {
                    if (type.IsInstanceOfType(go)) yield return go;
                    foreach (var c in go.components) if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
                }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            if (go.transform.m_parent is not null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.dontDestroy = true;
        }

        // ---- coroutines ---------------------------------------------------------------------------------------------
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!Live(mb))
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            coroutines.Remove(co);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in coroutines.ToArray()) if (co.owner == (object)mb) StopCoroutine(co);
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Debug.LogError(e.ToString()); more = false; }
                if (co.done) return;
                if (!more) { Finish(co); return; }
                var y = co.routine.Current;
                if (y is IEnumerator nested) y = StartCoroutine(co.owner, nested);
                co.wait = y;
                co.readyFrame = y is WaitForEndOfFrame ? (phase == 2 ? frameCount + 1 : frameCount)
                    : y is WaitForFixedUpdate ? (phase >= 1 ? frameCount + 1 : frameCount) : frameCount + 1;
                if (y is WaitForSeconds w) co.resumeAt = now + w.seconds;
                if (y is Coroutine c)
                {
                    if (!c.done) { c.waiters.Add(co); return; }
                    continue;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (var w in co.waiters) if (!w.done && w.wait == co) Step(w);
        }

        static void Poll(int ph)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.readyFrame > frameCount) continue;
                if (!Live(co.owner)) { StopCoroutine(co); continue; }
                bool ready = co.wait switch
                {
                    WaitForEndOfFrame => ph == 2,
                    WaitForFixedUpdate => ph == 1,
                    WaitForSeconds => ph == 0 && now >= co.resumeAt - 1e-6,
                    Coroutine c => ph == 0 && c.done,
                    AsyncOperation a => ph == 0 && a.isDone,
                    _ => ph == 0
                };
                if (ready) Step(co);
            }
        }

        // ---- timers (Invoke, animation events) ------------------------------------------------------------------------
        internal sealed class Timer { public Object owner; public string tag; public double due; public Action act; }
        static readonly List<Timer> timers = new List<Timer>();
        internal static void AddTimer(Object owner, string tag, float delay, Action act) =>
            timers.Add(new Timer { owner = owner, tag = tag, due = now + delay, act = act });
        internal static void CancelTimers(Object owner, string tag) =>
            timers.RemoveAll(t => ReferenceEquals(t.owner, owner) && t.tag == tag);

        // Sends a parameterless message by name to the first GameObject, from go upwards, that has a receiver.
        internal static void SendUpwards(GameObject go, string method)
        {
            for (var t = go.transform; t is not null; t = t.m_parent)
            {
                bool any = false;
                foreach (var c in t.gameObject.components.ToArray())
                    if (c is MonoBehaviour mb && Find(mb.GetType(), method, 0) is { } m) { any = true; Call(mb, m); }
                if (any) return;
            }
        }

        // ---- scenes -------------------------------------------------------------------------------------------------
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static (string, AsyncOperation)? pendingScene;
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        internal static AsyncOperation RequestScene(string name)
        {
            var op = new AsyncOperation();
            pendingScene = (name, op);
            return op;
        }

        static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var root in Roots) if (!root.dontDestroy) DestroyNow(root);
            var list = collecting = new List<Component>();
            try { build(); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
            for (int i = 0; i < list.Count; i++) Fill(list[i]);
            collecting = null;
            WakeAll(list);
        }

        static void WakeAll(List<Component> list)
        {
            foreach (var c in list) if (c is MonoBehaviour mb) mb.pending = false;
            foreach (var go in list.Select(c => c.m_gameObject).Distinct().OrderBy(g => g.serial).ToArray())
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb) Wake(mb);
        }

        // ---- serialized fields ----------------------------------------------------------------------------------------
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly ConditionalWeakTable<Component, object> filled = new ConditionalWeakTable<Component, object>();
        static readonly Assembly stubs = typeof(Engine).Assembly;

        // Fields Unity serializes: public or [SerializeField], instance, not readonly / [NonSerialized].
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var r)) return r;
            var list = new List<FieldInfo>();
            for (var k = type; k != null && k != typeof(Object) && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool PlainSerializable(Type t) =>
            t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && !t.IsGenericType && !(t.Namespace ?? "").StartsWith("System");

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is { } ctor
            ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);

        internal static void Fill(Component c) => Fill(c, new List<Type>());

        static void Fill(Component c, List<Type> chain)
        {
            if (filled.TryGetValue(c, out _)) return;
            filled.Add(c, null);
            chain.Add(c.GetType());
            FillFields(c, c, chain, 0);
            chain.RemoveAt(chain.Count - 1);
        }

        static void FillFields(object target, Component owner, List<Type> chain, int depth)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == stubs || f.IsDefined(typeof(HideInInspector)) || f.GetValue(target) != null) continue;
                var v = Blank(f.FieldType, f.Name, owner, chain, depth);
                if (v != null) f.SetValue(target, v);
            }
        }

        static object Blank(Type t, string name, Component owner, List<Type> chain, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
            if (IsList(t)) return Activator.CreateInstance(t);
            if (PlainSerializable(t))
            {
                if (depth >= 6) return null;
                var o = New(t);
                FillFields(o, owner, chain, depth + 1);
                return o;
            }
            if (!typeof(Object).IsAssignableFrom(t) || t.IsAbstract || unset.Contains(t)) return null;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t.Assembly != stubs)
                    foreach (var root in Roots)
                        if (root.GetComponent(t) is { } found) return found;
                if (chain.Count > 4 || chain.Contains(t)) return null;
                var child = BlankChild(name, owner);
                var comp = child.AddComponent(t);
                Fill(comp, chain);
                return comp;
            }
            if (t == typeof(GameObject)) return BlankChild(name, owner);
            var asset = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)New(t);
            asset.m_name = name;
            return asset;
        }

        static GameObject BlankChild(string name, Component owner)
        {
            bool asset = owner.m_gameObject.isAsset;
            if (asset) assetDepth++;
            try
            {
                var go = new GameObject(name);
                go.transform.SetParent(owner.transform, false);
                return go;
            }
            finally { if (asset) assetDepth--; }
        }

        // ---- what player/ tells about its scenes' and prefabs' content (stand-in only) ----------------------------------
        static readonly HashSet<Type> unset = new HashSet<Type>();
        static readonly List<(string prefix, Action<GameObject> build)> prefabs = new List<(string, Action<GameObject>)>();

        // Component types the game sets at run time: scenes and prefabs leave references of these types empty (None).
        public static void LeaveUnset(params Type[] types) => unset.UnionWith(types);

        // What the placeholder prefabs under a Resources path carry (components, children), built when first loaded.
        public static void RegisterPrefab(string pathPrefix, Action<GameObject> build) => prefabs.Add((pathPrefix, build));

        internal static void BuildPrefab(string path, GameObject go)
        {
            foreach (var (prefix, build) in prefabs) if (path.StartsWith(prefix)) build(go);
            FillTree(go);
        }

        static void FillTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Fill(c);
            foreach (var ch in go.transform.children.ToArray()) FillTree(ch.gameObject);
        }

        // ---- Instantiate ------------------------------------------------------------------------------------------------
        internal static T Instantiate<T>(T original) where T : Object
        {
            var src = original as GameObject ?? (original as Component)?.m_gameObject;
            if (src is null)
            {
                var copy = (Object)New(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
                copy.m_name = original.m_name + "(Clone)";
                return (T)copy;
            }
            var outer = collecting;
            var list = collecting = outer ?? new List<Component>();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            int saved = assetDepth;
            assetDepth = 0;
            try
            {
                clone = CloneTree(src, map);
                clone.m_name = src.m_name + "(Clone)";
                foreach (var kv in map) if (kv.Key is Component c) CopyFields(c, kv.Value, map, 0);
            }
            finally { collecting = outer; assetDepth = saved; }
            if (outer == null) WakeAll(list);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_name) { m_activeSelf = src.m_activeSelf, tag = src.tag };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
                if (!(c is Transform) && !c.m_destroyed) map[c] = go.AddComponent(c.GetType());
            foreach (var ch in src.transform.children)
            {
                var cc = CloneTree(ch.gameObject, map);
                cc.transform.m_parent = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static readonly object Skip = new object();

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                if (t.GetArrayRank() != 1) return Skip;
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map, depth); if (e != Skip) r.SetValue(e, i); }
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { var x = CopyValue(e, map, depth); r.Add(x == Skip ? null : x); }
                return r;
            }
            if (!PlainSerializable(t) || depth > 8) return Skip;
            var copy = New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
