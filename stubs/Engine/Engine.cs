// Stand-in for the game engine's player loop and services (UnityEngine, UnityEngine.SceneManagement,
// UnityEngine.Events): frames with Start, FixedUpdate, physics, Update, invokes and coroutines; scenes in
// build order; Time, Input touches, Screen, PlayerPrefs (in memory), Application, Debug and Resources.
// Engine is the host's part: register scenes, run frames, tap an object, set touches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds per frame; every frame is also one fixed step.</summary>
        public const float Step = 0.02f;
        public static List<Touch> Touches = new List<Touch>();

        internal static List<GameObject> All = new List<GameObject>();
        internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> Coroutines = new List<Coroutine>();
        internal static List<Repeat> Invokes = new List<Repeat>();
        internal static HashSet<Transform> Moved = new HashSet<Transform>();
        internal static List<KeyValuePair<string, Action>> Scenes = new List<KeyValuePair<string, Action>>();
        internal static Scene Active = new Scene { name = "", buildIndex = -1 };
        static int loading, frame;
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal class Repeat
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float next, rate;
        }

        /// <summary>Adds a scene to the build order; build makes its objects.</summary>
        public static void AddScene(string name, Action build) { Scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Step); i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frame++;
            // Every frame lasts exactly Step seconds here, so deltaTime never varies, unlike
            // Unity, where it follows the real time elapsed.
            Time.deltaTime = Step;
            foreach (var b in Live())
            {
                if (!b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            // an object switched on during a Start gets its own Start on the next frame, before its updates
            foreach (var b in Live().Where(x => x.started))
            {
                // Each frame runs exactly one fixed step in this stub, where Unity runs
                // FixedUpdate zero or more times per frame depending on elapsed time.
                Send(b, "FixedUpdate");
            }
            Physics.Step();
            foreach (var b in Live().Where(x => x.started))
            {
                Send(b, "Update");
            }
            foreach (var r in Invokes.ToList())
            {
                if (!r.owner)
                {
                    Invokes.Remove(r);
                }
                else if (r.owner.gameObject.activeInHierarchy && Time.time >= r.next - 1e-4f)
                {
                    r.next += r.rate;
                    Send(r.owner, r.method);
                }
            }
            foreach (var co in Coroutines.ToList())
            {
                if (co.frame != frame)
                {
                    Resume(co);
                }
            }
            Time.time += Step;
        }

        /// <summary>A tap on the object: its scripts get OnMouseDown.</summary>
        public static void Tap(GameObject target)
        {
            foreach (var b in target.components.OfType<MonoBehaviour>().ToList())
            {
                if (b && b.enabled && target.activeInHierarchy)
                {
                    Send(b, "OnMouseDown");
                }
            }
        }

        /// <summary>Forgets every object, scene, setting and stored value, as a fresh start.</summary>
        public static void Reset()
        {
            All.Clear(); Behaviours.Clear(); Coroutines.Clear(); Invokes.Clear(); Moved.Clear(); Scenes.Clear(); Touches.Clear();
            Physics.Pairs.Clear(); Physics.Bodies.Clear(); Physics.Shapes.Clear();
            Active = new Scene { name = "", buildIndex = -1 };
            SceneManager.Clear();
            PlayerPrefs.DeleteAll();
            Time.time = 0;
            Application.OpenedURL = null;
            Application.QuitCalled = false;
            Social.Active = null;
            AudioListener.pause = false;
            UnityEngine.Advertisements.Advertisement.isInitialized = false;
            PhotonNetwork.isMasterClient = false;
            GooglePlayGames.PlayGamesPlatform.Instance = null;
        }

        static List<MonoBehaviour> Live()
        {
            Behaviours.RemoveAll(b => !b);
            return Behaviours.Where(b => b && b.awoken && b.enabled && b.gameObject.activeInHierarchy).ToList();
        }

        internal static IDisposable Loading()
        {
            loading++;
            return new Done(() => loading--);
        }

        class Done : IDisposable
        {
            Action action;
            public Done(Action action) { this.action = action; }
            public void Dispose() { action(); }
        }

        internal static void LoadScene(int index)
        {
            foreach (var go in All.Where(g => g.transform.parent == null && !g.kept).ToList())
            {
                Object.Destroy(go);
            }
            Active = new Scene { name = Scenes[index].Key, buildIndex = index };
            int before = All.Count;
            using (Loading())
            {
                Scenes[index].Value();
            }
            foreach (var go in All.Skip(before).Where(g => g.transform.parent == null && g.activeSelf).ToList())
            {
                Activate(go);
            }
            SceneManager.Loaded(Active);
            foreach (var b in Behaviours.ToList())
            {
                if (b && b.awoken && b.gameObject.activeInHierarchy)
                {
                    Send(b, "OnLevelWasLoaded", index);
                }
            }
        }

        internal static void Wake(Behaviour b)
        {
            if (loading > 0)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b && b.enabled && b.gameObject.activeInHierarchy)
            {
                Send(b, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (loading > 0)
            {
                return;
            }
            foreach (var b in go.components.OfType<Behaviour>().ToList())
            {
                if (b && go.activeInHierarchy)
                {
                    Wake(b);
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (go && child.gameObject.activeSelf)
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToList())
            {
                if (b.awoken && b.enabled)
                {
                    Send(b, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        /// <summary>Calls the script's method of that name, whatever its access, as the engine's messages do.</summary>
        internal static bool Send(Component target, string name, params object[] args)
        {
            if (!target)
            {
                return false;
            }
            Type type = target.GetType();
            string key = type.FullName + "." + name + "/" + args.Length;
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                }
                methods[key] = m;
            }
            if (m == null)
            {
                return false;
            }
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(type.Name + "." + name + ": " + e.InnerException);
            }
            return true;
        }

        internal static void Resume(Coroutine co)
        {
            co.frame = frame;
            if (!co.owner || !co.owner.gameObject.activeInHierarchy)
            {
                Coroutines.Remove(co);
                return;
            }
            try
            {
                while (co.steps.Count > 0)
                {
                    IEnumerator top = co.steps.Peek();
                    if (!top.MoveNext())
                    {
                        co.steps.Pop();
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                    {
                        co.steps.Push(nested);
                        continue;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(co.owner.GetType().Name + " coroutine: " + e);
            }
            Coroutines.Remove(co);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = Engine.Step;
        public static float time { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static int touchCount => Engine.Touches.Count;
        public static Touch GetTouch(int index) { return Engine.Touches[index]; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 1280 by 720 here, while Unity reports the real window or display
        /// size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Only integers are kept, in memory, and they are gone when the process ends, while
        /// Unity's PlayerPrefs also stores floats and strings and writes them to persistent
        /// storage.
        /// </summary>
        static Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) { return ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static void DeleteAll() { ints.Clear(); }
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        /// <summary>The last address OpenURL was asked to open, for the host to read.</summary>
        public static string OpenedURL;
        public static bool QuitCalled;
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever the host, while Unity reports the platform it
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// OpenURL only records the address and Quit only sets a flag here, while Unity opens the
        /// address with the system's handler and closes the player, ignoring Quit in the editor.
        /// </summary>
        public static void OpenURL(string url) { OpenedURL = url; }
        public static void Quit() { QuitCalled = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        /// <summary>
        /// DrawRay draws nothing here, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class Resources
    {
        /// <summary>A blank asset named after the last part of the path.</summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            // Any path gives a new empty asset in this stub, for example "Sprites/coin" gives one
            // named "coin", while Unity returns null when no asset exists at the path.
            return new T { name = path.Substring(path.LastIndexOf('/') + 1) };
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCountInBuildSettings => Engine.Scenes.Count;
        public static Scene GetActiveScene() { return Engine.Active; }
        /// <summary>
        /// Loading happens at once here: old root objects are destroyed, the new scene is built and
        /// sceneLoaded is raised before LoadScene returns, while Unity completes the load in the
        /// next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { Engine.LoadScene(Engine.Scenes.FindIndex(s => s.Key == sceneName)); }
        internal static void Loaded(Scene scene)
        {
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    handler(scene, LoadSceneMode.Single);
                }
                catch (Exception e)
                {
                    Debug.LogError("sceneLoaded: " + e);
                }
            }
        }
        internal static void Clear() { sceneLoaded = null; }
    }
}
