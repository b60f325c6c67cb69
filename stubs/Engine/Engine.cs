// Stand-in for the Unity engine's player loop: the host API that registers scenes and runs frames (lifecycle, coroutines, destroys, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static int pendingScene = -1;
        static Scene activeScene = new Scene("");
        static bool inFrame;
        static string dataPath, resourcesPath;
        internal static int suspend;   // > 0 while a scene or a clone is being put together: no messages yet

        public static List<string> Log { get; } = new List<string>();
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static bool QuitCalled { get; set; }
        public static bool Paused { get; private set; }
        public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;

        public static string ResourcesPath => resourcesPath ??= FindResources();

        internal static string DataPath
        {
            get
            {
                if (dataPath == null) UseDataPath(null);
                return dataPath;
            }
        }

        static string FindResources()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "src", "Resources");
                    if (Directory.Exists(p)) return p;
                }
            return Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
        }

        static void UseDataPath(string path)
        {
            dataPath = path ?? Path.Combine(Path.GetTempPath(), "unity-player-" + Guid.NewGuid().ToString("N").Substring(0, 12));
            Directory.CreateDirectory(dataPath);
            PlayerPrefs.Open(dataPath);
        }

        internal static void WriteLine(string text, string prefix)
        {
            lock (Log) Log.Add(text);
            Console.WriteLine(prefix + text);
        }

        // ---- host API ----

        public static void Reset(string dataPath = null)
        {
            InstallContext(true);
            suspend = 0;
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.transform.parent == null)
                    try { DestroyNow(g); } catch (Exception e) { Console.Error.WriteLine(e); }
            objects.Clear();
            pendingScene = -1;
            routines.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            activeScene = new Scene("");
            Time.now = 0; Time.frames = 0; Time.levelLoadTime = 0;
            Input.Clear();
            Resources.ClearCache();
            RestStandIns.Reset();
            lock (Log) Log.Clear();
            lock (OpenedUrls) OpenedUrls.Clear();
            QuitCalled = false;
            Paused = false;
            SystemLanguage = SystemLanguage.English;
            UseDataPath(dataPath);
        }

        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        public static void Start()
        {
            InstallContext(false);
            if (scenes.Count == 0) Debug.LogError("No scene has been added to the build settings.");
            else { LoadSceneNow(0); ProcessDestroys(); }
            Frame();
        }

        public static void RunFor(float seconds)
        {
            double end = Time.now + seconds;
            while (Time.now < end - 1e-9) Frame();
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds = 10)
        {
            double end = Time.now + maxSeconds;
            while (Time.now < end - 1e-9)
            {
                Frame();
                if (condition()) return true;
            }
            return condition();
        }

        public static GameObject NewPrefab(string name)
        {
            var g = new GameObject(name);
            g.assetRoot = true;
            return g;
        }

        public static void SetPaused(bool paused)
        {
            // Paused is only recorded and announced. Frame never checks it, so Update and
            // coroutines keep running while it is set, whereas a paused Unity player on Android
            // gets no frames until it resumes.
            Paused = paused;
            foreach (var mb in LiveBehaviours())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) SendMessageTo(mb, "OnApplicationPause", paused);
        }

        // ---- the frame ----

        public static void Frame()
        {
            InstallContext(false);
            long started = System.Diagnostics.Stopwatch.GetTimestamp();
            Time.frames++;
            // Game time moves by the fixed Time.FrameStep each frame, however long the frame took,
            // unlike Unity, whose Time.deltaTime is measured from real frame time.
            Time.now += Time.FrameStep;
            Input.NextFrame();
            inFrame = true;
            try
            {
                foreach (var mb in LiveBehaviours())
                    if (!mb.started && mb.awoken && mb.isActiveAndEnabled) RunStart(mb);
                // Only Update and LateUpdate are sent each frame. Unlike Unity, there is no
                // FixedUpdate, physics or rendering step in between.
                foreach (var mb in LiveBehaviours())
                {
                    if (!mb.isActiveAndEnabled) continue;
                    if (!mb.started) RunStart(mb);
                    if (mb.isActiveAndEnabled) Call(mb, "Update");
                }
                RunCoroutines(false);
                context.Drain();
                foreach (var mb in LiveBehaviours())
                    if (mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
                RunCoroutines(true);
            }
            finally { inFrame = false; }
            ProcessDestroys();
            if (pendingScene >= 0)
            {
                LoadSceneNow(pendingScene);
                ProcessDestroys();
            }
            // As in Unity, game time keeps to the wall clock: a frame that ends early sleeps out its 1/60 s.
            TimeSpan left = TimeSpan.FromSeconds(Time.FrameStep) - System.Diagnostics.Stopwatch.GetElapsedTime(started);
            Thread.Sleep(left > TimeSpan.Zero ? left : TimeSpan.Zero);
        }

        static void RunStart(MonoBehaviour mb)
        {
            mb.started = true;
            Call(mb, "Start");
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in objects.ToArray())
                if (g.IsLive) foreach (var c in g.components) if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => g.IsLive).ToArray();

        internal static void Register(GameObject g) => objects.Add(g);

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var g in LiveObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- scenes ----

        internal static Scene ActiveScene => activeScene;
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        internal static void RequestScene(int index, string name)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError(name != null
                    ? "Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."
                    : "Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingScene = index;
        }

        static void LoadSceneNow(int index)
        {
            pendingScene = -1;
            foreach (var g in objects.ToArray())
                if (g.IsLive && g.transform.parent == null && !g.dontDestroyOnLoad) DestroyNow(g);
            activeScene = new Scene(scenes[index].name);
            Time.levelLoadTime = Time.now;
            var before = new HashSet<GameObject>(objects);
            suspend++;
            try { scenes[index].build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { suspend--; }
            foreach (var g in objects.ToArray())
                if (!before.Contains(g)) RefreshObject(g);
        }

        // ---- lifecycle ----

        static void RefreshObject(GameObject g)
        {
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
        }

        internal static void RefreshHierarchy(GameObject g)
        {
            if (suspend > 0) return;
            foreach (var h in g.Hierarchy(true).ToList()) RefreshObject(h);
        }

        // Brings a behaviour's messages in line with its state: Awake once when first active, OnEnable/OnDisable as it turns on/off.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (suspend > 0 || mb.destroyed) return;
            var g = mb.gameObject;
            bool active = g.IsLive && g.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed) return;
                active = g.IsLive && g.activeInHierarchy;
            }
            bool on = active && mb.enabled;
            if (on && !mb.onEnableSent) { mb.onEnableSent = true; Call(mb, "OnEnable"); }
            else if (!on && mb.onEnableSent) { mb.onEnableSent = false; Call(mb, "OnDisable"); }
            if (!active) StopRoutines(mb, null);
        }

        // ---- messages by name (any access, async void allowed, IEnumerator results run as coroutines) ----

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            lock (methods)
            {
                if (methods.TryGetValue(key, out var m)) return m;
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters && !x.IsGenericMethodDefinition);
                methods[key] = m;
                return m;
            }
        }

        static void Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, 0);
            if (m != null) Invoke(mb, m, null);
        }

        static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            object result;
            try { result = m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
            // Any message whose method returns an IEnumerator becomes a coroutine here, Update and
            // Awake included. Unity runs such a result only for Start and some event messages, and
            // logs an error for an Update coroutine.
            if (result is IEnumerator routine && !mb.destroyed && mb.gameObject.activeInHierarchy) StartRoutine(mb, routine);
        }

        internal static void SendMessageTo(MonoBehaviour mb, string name, object value)
        {
            var m1 = FindMethod(mb.GetType(), name, 1);
            var m0 = FindMethod(mb.GetType(), name, 0);
            if (m1 != null && (value == null ? !m1.GetParameters()[0].ParameterType.IsValueType || m0 == null : m1.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                object arg = value ?? (m1.GetParameters()[0].ParameterType.IsValueType ? Activator.CreateInstance(m1.GetParameters()[0].ParameterType) : null);
                Invoke(mb, m1, new[] { arg });
            }
            else if (m0 != null) Invoke(mb, m0, null);
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopRoutine(Coroutine c) => c.done = true;

        internal static void StopRoutines(MonoBehaviour owner, IEnumerator root)
        {
            foreach (var c in routines.ToArray())
                if (c.owner == owner && (root == null || c.root == root)) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = cur;
                c.waitFrame = Time.frames;
                if (cur is WaitForEndOfFrame) c.waitFrame = inFrame ? Time.frames : Time.frames + 1;
                else if (cur is WaitForSeconds ws) c.waitUntil = Time.now + ws.seconds;
                else if (cur is Coroutine other && !other.done) other.waiters.Add(c);
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            foreach (var w in c.waiters.ToArray())
                if (!w.done && w.wait == c) Advance(w);
            c.waiters.Clear();
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return false;
                case Coroutine other: return other.done;
                case WaitForSeconds _: return Time.frames > c.waitFrame && Time.now >= c.waitUntil - 1e-6;
                case AsyncOperation op: return Time.frames > c.waitFrame && op.isDone;
                default: return Time.frames > c.waitFrame;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                bool go = endOfFrame ? c.wait is WaitForEndOfFrame && Time.frames >= c.waitFrame : Ready(c);
                if (go) Advance(c);
            }
            routines.RemoveAll(c => c.done);
        }

        // Runs the continuation once the instruction is over, as a coroutine yielding it would resume.
        internal static void AwaitInstruction(object instruction, Action continuation)
        {
            IEnumerator Wait() { yield return instruction; continuation(); }
            if (OnMainThread) StartRoutine(null, Wait());
            else context.Post(_ => StartRoutine(null, Wait()), null);
        }

        // ---- destroying ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            lock (destroyQueue) destroyQueue.Add((obj, Time.now + Math.Max(0f, t)));
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                List<Object> due;
                lock (destroyQueue)
                {
                    due = destroyQueue.Where(d => d.due <= Time.now + 1e-9).Select(d => d.obj).ToList();
                    destroyQueue.RemoveAll(d => d.due <= Time.now + 1e-9);
                }
                if (due.Count == 0) return;
                foreach (var o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                var all = g.Hierarchy(true).ToList();
                var behaviours = all.SelectMany(x => x.components.OfType<MonoBehaviour>()).ToList();
                foreach (var mb in behaviours)
                    if (mb.onEnableSent && !mb.destroyed) { mb.onEnableSent = false; Call(mb, "OnDisable"); }
                foreach (var mb in behaviours)
                {
                    StopRoutines(mb, null);
                    if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                }
                foreach (var x in all)
                {
                    foreach (var c in x.components) c.destroyed = true;
                    x.destroyed = true;
                    objects.Remove(x);
                }
                g.transform.parentT?.children.Remove(g.transform);
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnableSent) { mb.onEnableSent = false; Call(mb, "OnDisable"); }
                    StopRoutines(mb, null);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }
    }
}
