// A plain stand-in for the Unity engine (no Unity here): the player loop, time, scenes and the
// application, driven one frame at a time by the host (the start program or a test) through Host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Fills a scene index with its objects; scene files are not written.</summary>
        public static Action<int> BuildScene;
        /// <summary>Seconds of game time one frame takes.</summary>
        public static float frameTime = 0.02f;

        static List<GameObject> objects = new List<GameObject>();
        static List<GameObject> loadingObjects;
        static List<(MonoBehaviour mb, string method, float next, float rate)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int pendingScene = -1;

        /// <summary>Forgets every object, time and input, as at a fresh start of the engine.</summary>
        public static void Reset()
        {
            objects = new List<GameObject>(); loadingObjects = null; pendingScene = -1;
            invokes.Clear(); doomed.Clear(); exceptions.Clear();
            Time.Reset(); Input.Reset(); GUI.Reset();
            SceneManager.Reset();
            Application.quitRequested = false;
            QualitySettings.level = null;
            Physics.ground = null;
            BuildScene = null;
        }

        /// <summary>Takes the object and its children out of the scene: it becomes an asset to instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.isPrefab = true;
            return go;
        }

        internal static void Register(GameObject go, bool awaken)
        {
            objects.Add(go);
            if (loadingObjects != null && awaken) loadingObjects.Add(go);
            else if (awaken) go.awoken = true;
        }

        internal static bool InScene(GameObject g) => !g.destroyed && !g.transform.root.gameObject.isPrefab;
        internal static IEnumerable<GameObject> Live() => objects.Where(InScene).ToArray();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        /// <summary>Exceptions thrown by scripts; as in the engine, each is logged and the frame goes on.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            // Unlike Unity, which runs a Start or other message that returns IEnumerator as a
            // coroutine, this stub invokes the method and drops the returned enumerator. A message
            // that takes a parameter is not called at all.
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e)
            {
                exceptions.Add(e.InnerException);
                Debug.Log(e.InnerException.GetType().Name + " in " + mb.GetType().Name + "." + name + ": " + e.InnerException.Message);
            }
        }

        // Awake, then OnEnable, for every script of an object that has become active.
        internal static void Awaken(GameObject go)
        {
            if (!InScene(go)) return;
            if (loadingObjects != null)
            {
                if (!loadingObjects.Contains(go.transform.root.gameObject)) loadingObjects.Add(go.transform.root.gameObject);
                return;
            }
            var all = go.GetComponentsInChildren<Component>(false);
            foreach (Transform t in go.GetComponentsInChildren<Transform>(false)) t.gameObject.awoken = true;
            foreach (Component c in all) if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed) { mb.awoken = true; Call(mb, "Awake"); }
            foreach (Component c in all) if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void AwakenComponent(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
        }

        internal static void Disable(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
                if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            doomed.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                if (go.activeInHierarchy) Disable(go);
                foreach (Component c in go.components.ToArray()) if (c is Transform) c.destroyed = true; else DestroyNow(c);
                go.transform.SetParent(null, false);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float rate) => invokes.Add((mb, method, Time.time + delay, rate));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(i => i.mb == mb && i.method == method);

        static IEnumerable<MonoBehaviour> Running() =>
            Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
                  .Where(mb => mb.enabled && mb.awoken && !mb.destroyed).ToArray();

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in Running())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, message);
        }

        // As in the engine, a script whose object is destroyed before its first frame (Destroy in
        // Awake) gets no Start, and so no Update.
        static void StartPending()
        {
            MonoBehaviour[] pending;
            while ((pending = Running().Where(mb => !mb.started && !doomed.Any(d => d.at <= Time.time && (d.obj == mb || d.obj == mb.gameObject))).ToArray()).Length > 0)
                foreach (MonoBehaviour mb in pending)
                    if (!mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            if (pendingScene >= 0) LoadPendingScene();
            Input.NewFrame();
            Time.Advance(frameTime);

            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                StartPending();
                Each("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }

            StartPending();
            Each("Update");
            foreach (var inv in invokes.ToArray())
            {
                if (inv.next > Time.time || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (inv.mb.destroyed) continue;
                if (inv.rate >= 0) invokes.Add((inv.mb, inv.method, inv.next + inv.rate, inv.rate));
                Call(inv.mb, inv.method);
            }
            Each("LateUpdate");

            foreach (Camera cam in Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled))
                foreach (string m in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                    foreach (MonoBehaviour mb in cam.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Call(mb, m);
            Time.renderedFrameCount++;

            GUI.Reset();
            // Unity may call OnGUI several times a frame, once for each layout, input and repaint
            // event. This stub calls it once a frame, and Event.current is always Repaint.
            Each("OnGUI");

            foreach (var d in doomed.ToArray())
                if (d.at <= Time.time) { doomed.Remove(d); DestroyNow(d.obj); }
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f && !Application.quitRequested; t += frameTime) Frame();
        }

        static void LoadPendingScene()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject go in Live().Where(g => g.transform.parent == null && !g.keptOnLoad).ToArray()) DestroyNow(go);
            doomed.RemoveAll(d => d.obj.destroyed);
            SceneManager.active = new Scene(index);
            loadingObjects = new List<GameObject>();
            try { BuildScene?.Invoke(index); }
            finally
            {
                var built = loadingObjects;
                loadingObjects = null;
                foreach (GameObject go in built.Where(g => g.transform.parent == null && InScene(g) && g.activeSelf)) Awaken(go);
            }
            SceneManager.RaiseLoaded();
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static int renderedFrameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        internal static bool inFixedStep;
        static float scaledDelta;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDelta;

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            scaledDelta = step * timeScale; time += scaledDelta;
            frameCount++;
        }
        internal static void Reset()
        {
            time = unscaledDeltaTime = fixedTime = scaledDelta = 0;
            frameCount = renderedFrameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f;
        }
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, WebGLPlayer, Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>Set by Quit; the host ends its loop.</summary>
        public static bool quitRequested;
        /// <summary>
        /// Unity's Quit shuts the player down. Here it only sets the flag, and frames still run
        /// until the host stops calling Frame or Run.
        /// </summary>
        public static void Quit() { quitRequested = true; }
        /// <summary>
        /// These are fixed values. Unity reports the platform it actually runs on.
        /// </summary>
        public static bool isMobilePlatform => false;
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        /// <summary>
        /// Unity names a scene after its scene asset. This stub names it "Scene " plus its build
        /// index.
        /// </summary>
        public Scene(int index) { buildIndex = index; name = "Scene " + index; }
        public int buildIndex { get; }
        public string name { get; }
    }

    public static class SceneManager
    {
        internal static Scene active = new Scene(0);
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => active;
        /// <summary>Takes effect at the start of the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { Host.pendingScene = sceneBuildIndex; }
        internal static void RaiseLoaded() => sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        internal static void Reset() { active = new Scene(0); sceneLoaded = null; }
    }
}
