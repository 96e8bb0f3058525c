// Stand-in for Unity's player loop (UnityEngine): the host API with which tests and the example play the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        public static List<string> Logs = new List<string>();
        public static event Action Tick;      // once per frame, after Update, coroutines and Invokes
        public static event Action Resetting; // raised by Reset: stand-ins clear their static state
        public static int OpenRequests;       // HTTP requests in flight (Interlocked)

        internal static readonly List<GameObject> objects = new List<GameObject>();   // scene and prefab objects
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();  // in creation order
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, (string name, Action build)> scenes = // names ignore case, as in Unity
            new Dictionary<string, (string, Action)>(StringComparer.OrdinalIgnoreCase);
        static readonly List<(MonoBehaviour mb, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
        static readonly List<AsyncOperation> loadOps = new List<AsyncOperation>();
        static string pendingScene;
        internal static string activeScene = "";
        internal static double time;
        internal static int frame;

        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transform.m_Parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear();
            resources.Clear(); scenes.Clear(); loadOps.Clear(); pendingScene = null; activeScene = "";
            lock (Logs) Logs.Clear();
            time = 0; frame = 0; Time.deltaTime = 0;
            PlayerPrefs.data.Clear();
            Input.mousePosition = default; Input.gyro = new Gyroscope(); SystemInfo.supportsGyroscope = false;
            Application.platform = RuntimePlatform.LinuxPlayer; Application.ClearListeners();
            // Each Reset seeds Random with 1, so every run draws the same numbers. Unity seeds it
            // differently each time the player starts.
            Random.InitState(1);
            if (Resetting != null) foreach (Action a in Resetting.GetInvocationList()) Guard(a);
        }

        public static void Frame(float deltaTime = 0.02f)
        {
            frame++; time += deltaTime; Time.deltaTime = deltaTime;
            foreach (var b in behaviours.ToArray())
                if (b.m_Live && !b.m_Started) { b.m_Started = true; Call(b, "Start"); }
            foreach (var b in behaviours.ToArray())
                if (b.m_Live && b.m_Started) Call(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && !c.eof && c.Ready()) Step(c);
            foreach (var inv in invokes.ToArray())
            {
                if (time < inv.at - 1e-6) continue;
                invokes.Remove(inv);
                if (inv.mb.m_Destroyed) continue;
                var m = Method(inv.mb.GetType(), inv.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.mb.GetType().Name + "." + inv.method + " couldn't be called.");
                else Invoke(m, inv.mb, new object[0]);
            }
            if (Tick != null) foreach (Action a in Tick.GetInvocationList()) Guard(a);
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.eof) { c.eof = false; Step(c); }
            for (var due = Due(); due.Count > 0; due = Due()) foreach (var o in due) DestroyNow(o);
            coroutines.RemoveAll(c => c.done);
            if (pendingScene != null) LoadPendingScene();
        }

        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            double end = time + seconds;
            while (time < end - 1e-6) Frame(deltaTime);
        }

        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f, float deltaTime = 0.02f)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > timeoutSeconds) return condition();
                Frame(deltaTime);
                if (OpenRequests > 0) Thread.Sleep(10);
            }
            return true;
        }

        public static GameObject MakePrefab(GameObject go, string resourceName = null)
        {
            if (go.transform.m_Parent != null) go.transform.SetParent(null);
            go.m_Prefab = true;
            RefreshTree(go);
            if (resourceName != null) resources[resourceName] = go;
            return go;
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = (name, build); }

        public static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
        }

        public static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Report(e); }
        }

        public static void SendMessage(GameObject go, string message, params object[] args)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.enabled || mb.m_Destroyed) continue;
                // In this stub, a message that no component handles is ignored. Unity's
                // SendMessage by default logs an error that the message has no receiver.
                var m = Method(mb.GetType(), message, args.Length);
                if (m != null) Invoke(m, mb, args);
            }
        }

        // ---- messages, found by name at any access level, on base classes too ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Method(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var found)) return found;
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(all))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { found = m; break; }
            return methods[(type, name, argc)] = found;
        }

        static void Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                var r = m.Invoke(target, args);
                // Here any message, Invoke or SendMessage target that returns an IEnumerator
                // starts as a coroutine, Update included. Unity runs only some messages, such as
                // Start, as coroutines and reports an error for an Update that is one.
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e); // e.g. IEnumerator Start()
            }
            catch (Exception e) { Report(e); }
        }

        internal static void Call(Behaviour b, string message)
        {
            var m = Method(b.GetType(), message, 0);
            if (m != null) Invoke(m, b, new object[0]);
        }

        // ---- life cycle ----
        // Brings a behaviour in line with its object: Awake once when first active in the scene, then OnEnable/OnDisable.
        internal static void Refresh(Behaviour b)
        {
            var go = b.m_GameObject;
            if (go == null) return;
            bool act = !b.m_Gone && go.InScene && go.activeInHierarchy;
            if (act && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
                act = !b.m_Gone && go.InScene && go.activeInHierarchy;
            }
            if (!act && b is MonoBehaviour mb) mb.StopAllCoroutines();
            bool want = act && b.m_Enabled;
            if (want == b.m_Live) return;
            b.m_Live = want;
            Call(b, want ? "OnEnable" : "OnDisable");
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) if (c is Behaviour b) Refresh(b);
            foreach (var t in go.transform.m_Children.ToArray()) RefreshTree(t.m_GameObject);
        }

        internal static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var t in go.transform.m_Children) Collect(t.m_GameObject, into);
        }

        internal static void Doom(Object o, float delay) { doomed.Add((o, time + delay)); }

        static List<Object> Due()
        {
            var due = new List<Object>();
            doomed.RemoveAll(d => { bool now = time >= d.at - 1e-6; if (now) due.Add(d.obj); return now; });
            return due;
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.m_Destroyed) return;
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all) foreach (var c in g.m_Components) if (c is Behaviour b) b.m_Gone = true;
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                        if (c is Behaviour b) { Refresh(b); if (b.m_Awoken) Call(b, "OnDestroy"); }
                var parent = go.transform.m_Parent;
                if (parent != null) { parent.m_Children.Remove(go.transform); go.transform.m_Parent = null; }
                foreach (var g in all) { g.m_Destroyed = true; foreach (var c in g.m_Components) c.m_Destroyed = true; }
                objects.RemoveAll(g => g.m_Destroyed);
                behaviours.RemoveAll(b => b.m_Destroyed);
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c)
            {
                if (c is Behaviour b) { b.m_Gone = true; Refresh(b); if (b.m_Awoken) Call(b, "OnDestroy"); behaviours.Remove(b); }
                c.m_GameObject?.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else o.m_Destroyed = true;
        }

        // ---- coroutines and Invoke ----
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { c.done = true; Report(ex); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator sub && !(y is CustomYieldInstruction)) { c.stack.Push(sub); continue; }
                c.wait = y; c.readyFrame = frame + 1; c.eof = y is WaitForEndOfFrame;
                if (y is WaitForSeconds w) c.until = time + w.m_Seconds;
                return;
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay) { invokes.Add((mb, method, time + delay)); }

        // ---- scenes ----
        internal static void RequestScene(string name, AsyncOperation op)
        {
            pendingScene = name;
            if (op != null) loadOps.Add(op);
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (var go in objects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_Prefab) DestroyNow(go);
            var ops = loadOps.ToArray();
            loadOps.Clear();
            activeScene = name;
            if (scenes.TryGetValue(name, out var scene)) { activeScene = scene.name; Guard(scene.build); }
            foreach (var op in ops) op.isDone = true;
        }
    }
}
