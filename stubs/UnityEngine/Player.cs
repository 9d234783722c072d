// Stand-in of the Unity engine (not Unity's code): the player loop. Unity's player runs frames by itself;
// here the host program (and the tests) drive them with Player.Frame or Player.Run.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();


        /// <summary>The folder of this run: persistentDataPath and temporaryCachePath lie under it.</summary>
        public static string RunFolder { get; private set; } = Path.Combine(Directory.GetCurrentDirectory(), "run");
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Addresses that Application.OpenURL was asked to open, in order.</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static bool QuitRequested { get; internal set; }
        internal static IReadOnlyList<GameObject> Roots => roots;

        /// <summary>Starts a run in the given folder, with no objects, at time zero.</summary>
        public static void Start(string runFolder)
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            Reset();
            RunFolder = Path.GetFullPath(runFolder);
            Directory.CreateDirectory(Application.persistentDataPath);
            PlayerPrefs.Reload();
        }

        /// <summary>Destroys every object and clears the clock, the posted work, what was recorded and the device state.</summary>
        public static void Reset()
        {
            foreach (var r in roots.ToArray()) r.DestroyNow();
            roots.Clear(); behaviours.Clear(); destroyQueue.Clear();
            while (posted.TryDequeue(out _)) { }
            Time.Reset();
            OpenedUrls.Clear();
            QuitRequested = false;
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            AndroidJavaObject.Statics.Clear();
        }

        /// <summary>Runs frames of dt seconds until the given time has passed.</summary>
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            float end = Time.time + seconds;
            do Frame(dt); while (Time.time < end - 1e-4f);
        }

        /// <summary>One frame: posted work, Start, Update, coroutines, LateUpdate, OnGUI, end of frame, destroys.</summary>
        public static void Frame(float dt = 1f / 30f)
        {
            // Each frame advances by the given dt, and FixedUpdate is never called; Unity's player
            // measures real time and runs FixedUpdate on its own fixed timestep.
            Time.Advance(dt);
            while (posted.TryDequeue(out var a)) Guard(a);
            var snapshot = behaviours.ToArray();
            foreach (var b in snapshot)
                if (b is MonoBehaviour mb && !mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    var r = Call(mb, "Start");
                    if (r is IEnumerator e) mb.StartCoroutine(e);
                }
            foreach (var b in snapshot)
                if (b.isActiveAndEnabled && (!(b is MonoBehaviour m) || m.started))
                {
                    Guard(b.EngineUpdate);
                    Call(b, "Update");
                }
            foreach (var mb in snapshot.OfType<MonoBehaviour>())
                foreach (var co in mb.coroutines.ToArray()) if (co.Ready(false)) co.Step();
            foreach (var b in snapshot)
                if (b.isActiveAndEnabled && b is MonoBehaviour m && m.started) Call(b, "LateUpdate");
            GUI.Drawn.Clear();
            // OnGUI is called once a frame here, while Unity can call it several times a frame,
            // once for each GUI event such as layout, repaint and input.
            foreach (var b in snapshot)
                if (b.isActiveAndEnabled && b is MonoBehaviour m && m.started) Call(b, "OnGUI");
            foreach (var mb in snapshot.OfType<MonoBehaviour>())
                foreach (var co in mb.coroutines.ToArray()) if (co.Ready(true)) co.Step();
            // Queued destroys happen only after OnGUI and the end-of-frame coroutines; Unity
            // destroys objects once the current Update loop is over and before rendering, so it
            // would not call their OnGUI that frame.
            foreach (var d in destroyQueue.ToArray())
                if (d.at <= Time.time) { destroyQueue.Remove(d); d.obj.DestroyNow(); }
            Input.EndFrame();
        }

        /// <summary>Queues work for the main thread; it runs at the start of the next frame.</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        /// <summary>Sends OnApplicationPause, OnApplicationFocus or another message to every active behaviour.</summary>
        public static void Broadcast(string message, object value)
        {
            foreach (var b in behaviours.ToArray())
                if (b.isActiveAndEnabled && b is MonoBehaviour mb) mb.Receive(message, value);
        }

        internal static void AddRoot(GameObject go) { if (!go.isAsset && !roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        internal static void Register(Behaviour b) { if (!behaviours.Contains(b)) behaviours.Add(b); }
        internal static void Unregister(Behaviour b) => behaviours.Remove(b);

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t <= 0 && !(obj is GameObject) && !(obj is Component)) { obj.DestroyNow(); return; }
            destroyQueue.Add((obj, Time.time + t));
        }

        internal static void ActivationChanged(GameObject go, bool before)
        {
            bool now = go.activeInHierarchy;
            if (before == now) return;
            if (now) { foreach (var g in go.Walk().ToArray()) if (g.activeInHierarchy) foreach (var c in g.components.ToArray()) Activate(c); }
            else DeactivateTree(go);
        }
        internal static void Deactivate(GameObject go) => DeactivateTree(go);
        static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b)
                {
                    if (b.onEnableCalled) CallDisable(b);
                    if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) DeactivateTree(child.gameObject);
        }

        internal static void Activate(Component c)
        {
            if (!(c is Behaviour b) || c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Guard(b.EngineAwake);
                Call(b, "Awake");
            }
            if (b.enabled && !b.onEnableCalled && b.gameObject.activeInHierarchy) CallEnable(b);
        }
        internal static void CallEnable(Behaviour b)
        {
            b.onEnableCalled = true;
            Guard(b.EngineEnable);
            Call(b, "OnEnable");
        }
        internal static void CallDisable(Behaviour b)
        {
            b.onEnableCalled = false;
            Guard(b.EngineDisable);
            Call(b, "OnDisable");
        }
        internal static void CallDestroy(Behaviour b)
        {
            if (b.awoken) Call(b, "OnDestroy");
        }

        static object Call(Behaviour b, string message)
        {
            if (!(b is MonoBehaviour)) return null;
            var m = FindMethod(b.GetType(), message, 0);
            if (m == null) return null;
            object result = null;
            Guard(() => result = m.Invoke(b, null));
            return result;
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            return methods[key] = m;
        }

        /// <summary>Runs engine-called code as Unity does: an exception is logged and the frame goes on.</summary>
        internal static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
