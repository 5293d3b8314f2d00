// Stand-in for the Unity engine (UnityEngine): plain, only what the game scripts, the example and the tests call.
// The loop (EngineHost), the lifecycle messages, Time and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 0.02f;
        private const double Eps = 1e-6;

        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        private static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        private static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static bool building;       // a scene builder runs: no Awake/OnEnable yet
        internal static double now;          // game time
        internal static long frame;
        internal static int activeScene = -1;
        private static int pendingScene = -1;
        internal static string GuiObjectName;

        private sealed class InvokeCall
        {
            internal MonoBehaviour owner;
            internal string name;
            internal double due;
            internal double repeat;          // < 0: once
            internal bool cancelled;
        }

        public static bool QuitRequested { get; internal set; }

        // Labels of the last OnGUI pass, with the name of the object whose OnGUI made them.
        public static List<(string objectName, string text)> GuiLabels { get; } = new List<(string, string)>();

        // The builder makes the scene's objects; Awake/OnEnable wait until it returns.
        public static void AddScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        // At once: unloads what is not kept, builds, runs Awake/OnEnable.
        public static void LoadScene(int buildIndex)
        {
            Load(buildIndex);
            Compact();
        }

        // An object by name, active ones first, else an inactive one (for the host).
        public static GameObject FindAny(string name) =>
            GameObject.Live(true).FirstOrDefault(g => g.name == name) ?? GameObject.Live(false).FirstOrDefault(g => g.name == name);

        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < n && !QuitRequested; i++)
            {
                Step();
            }
        }

        // One frame.
        public static void Step()
        {
            frame++;
            float scale = Time.timeScale;
            // Game time moves a fixed 0.02 s times timeScale each frame, so with timeScale 0.5 a
            // frame adds 0.01 s. Unity instead advances time by the real length of the frame.
            now += 0.02 * scale;
            Time.deltaTime = FrameTime * scale;

            MonoBehaviour[] starts = pendingStarts.ToArray();
            pendingStarts.Clear();
            foreach (MonoBehaviour b in starts.Where(b => !b.destroyed && b.mbLive && !b.mbStarted))
            {
                b.mbStarted = true;
                Send(b, "Start");
            }
            if (scale > 0f)
            {
                // Here FixedUpdate, the physics step and the FixedUpdate coroutines run exactly
                // once per frame while timeScale is above zero. Unity runs them once for each
                // fixed step that fits in the elapsed time, which can be none or several in one
                // frame.
                Broadcast("FixedUpdate");
                Physics2D.Simulate();
                Resume(Coroutine.Wait.FixedUpdate);
            }
            Broadcast("Update");
            RunInvokes();
            Resume(Coroutine.Wait.NextFrame);
            Broadcast("LateUpdate");
            GuiLabels.Clear();
            // OnGUI is sent once per frame and only fills GuiLabels. Unity calls it at least twice
            // per frame, once for each GUI event (layout, repaint, input).
            Broadcast("OnGUI");
            GuiObjectName = null;
            Resume(Coroutine.Wait.EndOfFrame);
            RunDestroys();
            if (pendingScene >= 0)
            {
                int s = pendingScene;
                pendingScene = -1;
                Load(s);
            }
            Compact();
            global::Rewired.ReInput.EndFrame();
        }

        // For tests: everything gone without messages, a fresh start.
        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            IList[] lists = { objects, behaviours, colliders, coroutines, invokes, destroys, pendingStarts, Physics2D.pairs, GuiLabels };
            foreach (IList list in lists)
            {
                list.Clear();
            }
            scenes.Clear();
            building = QuitRequested = false;
            now = frame = 0;
            activeScene = pendingScene = -1;
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
            PlayerPrefs.DeleteAll();
            Screen.fullScreen = true;
            QualitySettings.SetQualityLevel(QualitySettings.DefaultLevel);
            global::Rewired.ReInput.Reset();
        }

        internal static void RequestScene(int buildIndex) => pendingScene = buildIndex;

        private static void Load(int buildIndex)
        {
            if (!scenes.TryGetValue(buildIndex, out Action build))
            {
                // An index with no added builder throws here, and Step does not catch it. Unity
                // instead logs an error and keeps the current scene.
                throw new ArgumentException("No scene added with build index " + buildIndex);
            }
            foreach (GameObject g in objects.ToArray().Where(g => !g.destroyed && g.transform.parentT is null && !g.kept))
            {
                DestroyTree(g);
            }
            activeScene = buildIndex;
            int first = objects.Count;
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            // The built objects stand for a scene file: their serialized fields are filled in.
            foreach (Component c in objects.Skip(first).SelectMany(g => g.components))
            {
                Cloner.Fill(c);
            }
            foreach (GameObject g in objects.ToArray())
            {
                WakeObject(g);
            }
            RunDestroys();
        }

        private static void Compact()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.stopped);
            invokes.RemoveAll(c => c.cancelled);
        }

        internal static void Register(Component c) =>
            (c is MonoBehaviour ? behaviours : c is Collider2D ? colliders : (IList)null)?.Add(c);

        // ---- lifecycle ----

        // Awake (the first time) then OnEnable, for a behaviour of an active object; not during a build.
        internal static void Wake(MonoBehaviour b)
        {
            if (building || b.destroyed || b.gameObject is null || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!b.mbAwoken)
            {
                b.mbAwoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.mbLive && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.mbLive = true;
                Send(b, "OnEnable");
                if (!b.mbStarted)
                {
                    pendingStarts.Add(b);
                }
            }
        }

        private static void WakeObject(GameObject g)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
            {
                Wake(b);
            }
        }

        // OnDisable (when it had OnEnable); then, when asked, its coroutines stop.
        private static void Sleep(MonoBehaviour b, bool stopRoutines)
        {
            if (b.mbLive)
            {
                b.mbLive = false;
                Send(b, "OnDisable");
            }
            foreach (Coroutine c in stopRoutines ? b.routines.ToArray() : Array.Empty<Coroutine>())
            {
                c.Finish();
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.enabled)
            {
                Sleep(b, false);
            }
            else if (b.mbAwoken)
            {
                Wake(b);
            }
        }

        // The object (and its children that follow it) became active or inactive in the hierarchy.
        internal static void ActivationChanged(GameObject root, bool nowActive)
        {
            foreach (GameObject g in Gather(root, true))
            {
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (nowActive)
                    {
                        Wake(b);
                    }
                    else
                    {
                        Sleep(b, true);
                    }
                }
            }
        }

        // The object and its descendants, depth first (only through activeSelf ones when asked).
        private static List<GameObject> Gather(GameObject g, bool activeSelfOnly, List<GameObject> into = null)
        {
            into = into ?? new List<GameObject>();
            into.Add(g);
            foreach (Transform t in g.transform.children.Where(t => !activeSelfOnly || t.go.activeSelfField))
            {
                Gather(t.go, activeSelfOnly, into);
            }
            return into;
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (!(obj is null) && !obj.destroyed)
            {
                destroys.Add((obj, now + t));
            }
        }

        // The destroys that are due; ones asked for meanwhile (in OnDestroy) too.
        private static void RunDestroys()
        {
            for (int i = 0; i < destroys.Count; i++)
            {
                (Object obj, double due) = destroys[i];
                if (due <= now + Eps)
                {
                    destroys.RemoveAt(i--);
                    if (obj is GameObject g && !g.destroyed)
                    {
                        DestroyTree(g);
                    }
                    else if (obj is Transform)
                    {
                        Debug.LogError("Destroying the transform component of GameObject is not allowed.");
                    }
                    else if (obj is Component c && !c.destroyed)
                    {
                        Dispose(new List<Component> { c });
                        c.gameObject?.components.Remove(c);
                    }
                }
            }
        }

        // OnDisable for the whole hierarchy, then OnDestroy (for the behaviours that woke), then gone.
        private static void DestroyTree(GameObject root)
        {
            List<GameObject> all = Gather(root, false);
            Dispose(all.SelectMany(g => g.components).ToList());
            root.transform.AttachTo(null);
            all.ForEach(g => g.destroyed = true);
        }

        private static void Dispose(List<Component> components)
        {
            List<MonoBehaviour> mbs = components.OfType<MonoBehaviour>().ToList();
            mbs.ForEach(b => Sleep(b, true));
            foreach (MonoBehaviour b in mbs.Where(b => b.mbAwoken && !b.destroyed))
            {
                Send(b, "OnDestroy");
            }
            components.ForEach(c => c.destroyed = true);
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            owner.routines.Add(c);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        // Resumes the coroutines waiting on this point of the frame; for the next frame and for
        // WaitForSeconds, not the ones that yielded during this frame.
        private static void Resume(Coroutine.Wait point)
        {
            int n = coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine c = coroutines[i];
                bool due = point != Coroutine.Wait.NextFrame ? c.wait == point
                    : c.frame < frame && (c.wait == point || c.wait == Coroutine.Wait.Seconds && c.due <= now + Eps);
                if (due && !c.stopped)
                {
                    c.Advance();
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat) =>
            invokes.Add(new InvokeCall { owner = owner, name = name, due = now + time, repeat = repeat });

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            foreach (InvokeCall call in invokes.Where(c => ReferenceEquals(c.owner, owner) && (name == null || c.name == name)))
            {
                call.cancelled = true;
            }
        }

        // Due Invoke/InvokeRepeating calls; those of destroyed behaviours are dropped.
        private static void RunInvokes()
        {
            int n = invokes.Count;
            for (int i = 0; i < n; i++)
            {
                InvokeCall call = invokes[i];
                call.cancelled |= call.owner.destroyed;
                if (call.cancelled || call.due > now + Eps)
                {
                    continue;
                }
                call.due += call.repeat;
                call.cancelled = call.repeat < 0;
                MethodInfo m = FindMethod(call.owner.GetType(), call.name, 0);
                if (m == null)
                {
                    call.cancelled = true;
                    Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.name + " couldn't be called.");
                }
                else
                {
                    Call(call.owner, m, null);
                }
            }
        }

        // ---- messages ----

        // Every live, started behaviour, in creation order; ones added meanwhile wait for the next frame.
        private static void Broadcast(string message)
        {
            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour b = behaviours[i];
                MethodInfo m = b.mbLive && b.mbStarted && !b.destroyed ? FindMethod(b.GetType(), message, 0) : null;
                if (m != null)
                {
                    GuiObjectName = b.name;
                    Call(b, m, null);
                }
            }
        }

        internal static void Send(MonoBehaviour b, string message, object arg = null, int argCount = 0)
        {
            MethodInfo m = FindMethod(b.GetType(), message, argCount);
            if (m != null)
            {
                Call(b, m, arg);
            }
        }

        // To every MonoBehaviour of an active object (disabled ones too, as in Unity).
        internal static void SendMessage(GameObject g, string message, object value)
        {
            bool received = false;
            foreach (MonoBehaviour b in g.activeInHierarchy ? g.components.OfType<MonoBehaviour>().ToArray() : new MonoBehaviour[0])
            {
                MethodInfo m = b.destroyed ? null : FindMethod(b.GetType(), message, 1);
                if (m != null)
                {
                    received = true;
                    Call(b, m, value);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + message + " has no receiver!");
            }
        }

        // By name, private ones too, inherited too; one with argCount parameters (or none, for 1).
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters);
            }
            if (found == null && argCount == 1)
            {
                found = FindMethod(type, name, 0);
            }
            return methods[(type, name, argCount)] = found;
        }

        // Like Unity, an exception in a script is printed and the frame goes on. A number or string
        // argument is converted to the parameter's type (the host sends words).
        internal static object Call(object target, MethodInfo m, object arg)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                Type type = ps.Length == 0 ? null : ps[0].ParameterType;
                if (type != null && arg == null && type.IsValueType)
                {
                    arg = Activator.CreateInstance(type);
                }
                else if (type != null && arg is IConvertible && !type.IsInstanceOfType(arg)
                    && (type.IsPrimitive || type == typeof(string)))
                {
                    arg = System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
                }
                return m.Invoke(target, type == null ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidCastException || e is FormatException)
            {
                Report(e);
            }
            return null;
        }

        internal static void Report(Exception e)
        {
            MethodBase where = new System.Diagnostics.StackTrace(e).GetFrame(0)?.GetMethod();
            Type type = where?.DeclaringType;
            string method = where?.Name;
            if (type != null && type.Name.StartsWith("<") && type.DeclaringType != null)
            {
                method = type.Name.Substring(1, type.Name.IndexOf('>') - 1);   // a coroutine's MoveNext
                type = type.DeclaringType;
            }
            string at = where == null ? "" : " (at " + type?.Name + "." + method + ")";
            // One line on standard output, naming only the type and method of the top frame.
            // Unity's console shows the whole stack trace.
            Console.Out.WriteLine(e.GetType().Name + ": " + e.Message + at);
        }
    }

    public static class Time
    {
        public static float time => (float)EngineHost.now;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        // At the end of the frame: everything not kept goes, then the host's builder makes the scene.
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestScene(sceneBuildIndex);

        /// <summary>
        /// Before any load, or after Reset, the index is -1, because activeScene starts there. The
        /// Scene carries only its build index, unlike Unity's, which also has a name, a path and a
        /// load state.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { buildIndex = EngineHost.activeScene };
    }
}
