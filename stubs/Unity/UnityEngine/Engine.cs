// The stand-in's player loop (what Unity's runtime does between the scripts): the scene, activation messages,
// Start before the first Update, Update, Invoke, coroutines, animators, tweens, LateUpdate, end of frame, deferred
// Destroy. Driven by the console player (host/) and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Engine
    {
        internal const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static bool loading;
        internal static bool loadingPrefab;
        internal static int frameCount;
        internal static string dataRoot = AppContext.BaseDirectory;
        internal static Action<string> output = Console.WriteLine;
        internal static readonly List<string> errors = new List<string>();
        internal static event Action<float> frameTick;

        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> pendingDestroy = new List<Object>();

        internal static void Reset()
        {
            // The old scene is unloaded: its objects compare equal to null from now on.
            foreach (GameObject go in SceneObjects().ToList())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            roots.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            errors.Clear();
            frameTick = null;
            frameCount = 0;
            loading = loadingPrefab = false;
            Time.Reset();
            Input.Reset();
            Screen.width = 1920;
            Screen.height = 1080;
            Application.platform = RuntimePlatform.WindowsPlayer;
            Resources.registered.Clear();
            Physics2D.Reset();
            DG.Tweening.DOTween.Reset();
            UnityEngine.EventSystems.EventSystem.current = null;
            UnityEngine.UI.InputField.focused = null;
        }

        internal static void Log(string line)
        {
            output?.Invoke(line);
        }

        internal static void Fail(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            string line = $"{e.GetType().Name}: {e.Message}\n{e.StackTrace}";
            errors.Add(line);
            Log(line);
        }

        // The scene: its root objects and everything under them, depth first in sibling order.
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in Walk(root.transform))
                    yield return go;
        }

        static IEnumerable<GameObject> Walk(Transform t)
        {
            if (t.gameObject.destroyed) yield break;
            yield return t.gameObject;
            foreach (Transform c in t.children.ToArray())
                foreach (GameObject go in Walk(c))
                    yield return go;
        }

        // Loading a scene: objects are built with the messages held back, then woken as Unity wakes a loaded scene.
        internal static void BeginScene(int? seed)
        {
            Reset();
            if (seed.HasValue) Random.InitState(seed.Value);
            loading = true;
        }

        internal static void EndScene()
        {
            loading = false;
            foreach (GameObject root in roots.ToArray())
                if (root.activeInHierarchy) Activate(root);
        }

        // The screen (the player's window) takes a size: Unity tells the UI through OnRectTransformDimensionsChange.
        internal static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (mb.isActiveAndEnabled) Messages.Call(mb, "OnRectTransformDimensionsChange");
        }

        internal static void Wake(Component c)
        {
            if (c is not Behaviour b || c.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour) Messages.Call(b, "Awake");
            }
            if (b.enabledValue && !b.enableCalled && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                if (b is MonoBehaviour) Messages.Call(b, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (loading) return;
            foreach (Component c in go.components.ToArray())
                if (go.activeInHierarchy) Wake(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b) Sleep(b);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        static void Sleep(Behaviour b)
        {
            if (b is MonoBehaviour mb) StopCoroutines(mb);
            if (!b.enableCalled) return;
            b.enableCalled = false;
            if (b is MonoBehaviour) Messages.Call(b, "OnDisable");
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (GameObject g in Walk(go.transform).ToList())
                    foreach (Component c in g.components.ToArray())
                        Finish(c);
                foreach (GameObject g in Walk(go.transform).ToList()) g.destroyed = true;
                Transform p = go.transform.parentValue;
                if (p != null) p.children.Remove(go.transform);
                else roots.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && c.gameObject.activeInHierarchy) Sleep(b);
                Finish(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Finish(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb.awoken) Messages.Call(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Resume();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == owner) co.done = true;
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay) =>
            invokes.Add((target, method, Time.time + delay));

        // One frame of Unity's player loop.
        internal static void Step()
        {
            frameCount++;
            Time.Advance();
            Input.BeginFrame();
            Physics2D.Simulate();

            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour mb in behaviours)
                if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    Messages.Call(mb, "Start");
                }
            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                    Messages.Call(mb, "Update");

            foreach (var call in invokes.ToArray())
                if (Time.time >= call.due - 1e-4f)
                {
                    invokes.Remove(call);
                    if (!call.target.destroyed) Messages.Call(call.target, call.method);
                }

            RunCoroutines(false);
            foreach (GameObject go in SceneObjects().ToList())
                if (go.activeInHierarchy)
                    foreach (Animator a in go.components.OfType<Animator>().ToArray())
                        if (a.enabledValue) a.Tick(Time.deltaTime);
            frameTick?.Invoke(Time.deltaTime);

            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                    Messages.Call(mb, "LateUpdate");

            // Destroyed objects go before the frame is drawn; layouts are rebuilt for drawing; then the end of the frame.
            ProcessDestroys();
            foreach (GameObject go in SceneObjects().ToList())
                if (go.activeInHierarchy)
                    foreach (UnityEngine.UI.LinearLayout layout in go.components.OfType<UnityEngine.UI.LinearLayout>())
                        if (layout.enabledValue) layout.Apply();
            RunCoroutines(true);
            ProcessDestroys();
            coroutines.RemoveAll(c => c.done);
            Input.EndFrame();
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        static List<MonoBehaviour> ActiveBehaviours() =>
            SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (co.Ready(endOfFrame)) co.Resume();
            }
        }

        internal static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Step();
        }
    }

    // Unity's messages: methods found by name on the script's class or its bases, whatever their access.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return cache[(type, name)] = m;
        }

        static MethodInfo FindWith(Type type, string name, int count)
        {
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == count) return m;
            return null;
        }

        internal static object Call(object target, string name, params object[] args)
        {
            MethodInfo m = args.Length == 0 ? Find(target.GetType(), name) : FindWith(target.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (Exception e)
            {
                Engine.Fail(e);
                return null;
            }
        }
    }
}

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until - 1e-4f;
    }

    /// <summary>
    /// In this stub, yielding one of these resumes the coroutine on the next frame, since Resume
    /// has no case for it; Unity waits until the operation is done.
    /// </summary>
    public class AsyncOperation : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        int yieldFrame;
        float waitUntil = float.MinValue;
        bool endOfFrame;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            if (routine == null) done = true;
            else stack.Push(routine);
        }

        internal bool Ready(bool atEndOfFrame)
        {
            if (endOfFrame) return atEndOfFrame;
            if (atEndOfFrame || StandIn.Engine.frameCount <= yieldFrame) return false;
            if (waitFor != null) return waitFor.done;
            return Time.time >= waitUntil - 1e-4f;
        }

        internal void Resume()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    StandIn.Engine.Fail(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                yieldFrame = StandIn.Engine.frameCount;
                waitUntil = float.MinValue;
                endOfFrame = false;
                waitFor = null;
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        waitUntil = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame:
                        endOfFrame = true;
                        return;
                    case Coroutine c:
                        waitFor = c;
                        return;
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }
    }

    public class Time
    {
        static float timeValue, unscaledTimeValue, scale = 1f;

        internal static void Reset()
        {
            timeValue = unscaledTimeValue = 0f;
            scale = 1f;
        }

        internal static void Advance()
        {
            timeValue += deltaTime;
            unscaledTimeValue += StandIn.Engine.FrameTime;
        }

        /// <summary>
        /// In this stub each frame lasts a fixed 1/60 second times timeScale, where Unity measures
        /// the real length of each frame.
        /// </summary>
        public static float deltaTime => StandIn.Engine.FrameTime * scale;
        public static float unscaledDeltaTime => StandIn.Engine.FrameTime;
        public static float time => timeValue;
        public static float unscaledTime => unscaledTimeValue;
        /// <summary>
        /// Counts fixed frame steps here, so it equals unscaledTime, while Unity reads the real
        /// clock; WaitForSecondsRealtime therefore waits a number of frames in this stub.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTimeValue;

        public static float timeScale
        {
            get => scale;
            set => scale = Math.Max(0f, value);
        }
    }

    public class Debug
    {
        public static void Log(object message) => StandIn.Engine.Log(message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => StandIn.Engine.Log("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => StandIn.Engine.Log("Error: " + message);
    }

    public sealed class Screen
    {
        /// <summary>
        /// Starts at and is reset to 1920×1080 and changes only through SetScreen; Unity reports
        /// the real window size.
        /// </summary>
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, WebGLPlayer = 17, Tizen = 23
    }

    public class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.WindowsPlayer;
        public static string dataPath => StandIn.Engine.dataRoot;
        // In a web player the StreamingAssets folder is an address beside the page, read with UnityWebRequest.
        public static string streamingAssetsPath => platform == RuntimePlatform.WebGLPlayer
            ? "file://" + StandIn.Engine.dataRoot.TrimEnd('/') + "/StreamingAssets"
            : System.IO.Path.Combine(StandIn.Engine.dataRoot, "StreamingAssets");
        // The page's address in a web player, "" elsewhere.
        public static string absoluteURL =>
            platform == RuntimePlatform.WebGLPlayer ? "file://" + StandIn.Engine.dataRoot.TrimEnd('/') + "/index.html" : "";

        /// <summary>
        /// A shared temporary folder in this stub, created on each read; Unity gives a folder per
        /// company and product.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "games-persistent");
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only logs the URL in this stub; Unity opens it in the browser or system handler.
        /// </summary>
        public static void OpenURL(string url) => StandIn.Engine.Log("OpenURL: " + url);
    }
}
