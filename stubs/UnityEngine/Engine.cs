// Stand-in for the Unity engine: the frame loop, coroutines, time, input, scene loading and the
// application, with the calls that the host makes in place of Unity's player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the host calls in place of Unity's player: scene builders, input and one frame at a time.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(GameObject target, double due)> destroys = new List<(GameObject, double)>();
        internal static double time;
        static long frame;

        public static void AddScene(string name, Action build) => SceneManager.builders[name] = build;

        /// <summary>The key goes down for the next frame.</summary>
        public static void Press(KeyCode key) => Input.down.Add(key);

        public static void Hold(KeyCode key, bool held)
        {
            if (held) Input.held.Add(key);
            else Input.held.Remove(key);
        }

        /// <summary>The mouse moves to the screen point and the left button goes down for the next frame.</summary>
        public static void Click(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.click = true;
        }

        /// <summary>
        /// Runs one frame: Start for new behaviours, Update, coroutines, destroys that are due and a
        /// pending scene load; one-frame input is cleared.
        /// </summary>
        public static void Step(float deltaTime)
        {
            frame++;
            time += deltaTime;
            Time.time = (float)time;
            Time.deltaTime = deltaTime;
            foreach (var b in MonoBehaviour.all.ToList())
            {
                if (b.on && !b.started)
                {
                    b.started = true;
                    if (b.Call("Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            }
            foreach (var b in MonoBehaviour.all.ToList())
            {
                if (b.on && b.started) b.Call("Update");
            }
            foreach (var r in routines.ToList())
            {
                if (!r.done && frame > r.frame && time >= r.until) Advance(r);
            }
            routines.RemoveAll(r => r.done);
            foreach (var d in destroys.Where(d => d.due <= time).ToList())
            {
                destroys.Remove(d);
                d.target.DestroyNow();
            }
            if (SceneManager.pending != null) SceneManager.LoadPending();
            Input.down.Clear();
            Input.click = false;
        }

        internal class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator steps;
            internal long frame;
            internal double until;
            internal bool done;
        }

        /// <summary>Runs the routine to its first yield at once.</summary>
        internal static void Run(MonoBehaviour owner, IEnumerator steps)
        {
            var r = new Routine { owner = owner, steps = steps };
            routines.Add(r);
            Advance(r);
        }

        static void Advance(Routine r)
        {
            if (!r.steps.MoveNext())
            {
                r.done = true;
                return;
            }
            r.frame = frame;
            r.until = time + (r.steps.Current is WaitForSeconds w ? w.seconds : 0);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Q, W, E, LeftShift, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static bool click;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>A digit names its number key, as "1" does in Unity.</summary>
        public static bool GetKeyDown(string name) =>
            GetKeyDown(name.Length == 1 && char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0') : Enum.Parse<KeyCode>(name, true));

        public static bool GetMouseButtonDown(int button) => button == 0 && click;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }

        /// <summary>The live root objects that a scene load would destroy.</summary>
        public GameObject[] GetRootGameObjects() => GameObject.all.Where(g => g.transform.parent == null && !g.kept).ToArray();
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pending;
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>Carried out at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName)) throw new ArgumentException("No scene is built under the name " + sceneName);
            pending = sceneName;
        }

        internal static void LoadPending()
        {
            foreach (var g in active.GetRootGameObjects()) g.DestroyNow();
            active = new Scene { name = pending };
            pending = null;
            builders[active.name]();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
