// Stand-in for the Unity player: the scenes the host registers, the player loop that runs the
// game's behaviours a frame at a time, the device input read from text lines (one line a frame) and
// the screen written as lines on standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Host
    {
        internal class Routine
        {
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public float wakeAt;
            public int readyFrame;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<string> shaders = new List<string>();
        internal static bool building;
        internal static int activeScene, frame;
        internal static string pendingScene;
        static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static bool quit { get; internal set; }

        public static void AddScene(string name, Action build)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static void AddShader(string name)
        {
            shaders.Add(name);
        }

        internal static string SceneName(int index) { return scenes[index].Key; }

        // Clears everything, DontDestroyOnLoad objects too, and loads the scene as a new run would.
        public static void Start(string scene)
        {
            foreach (GameObject go in objects) go.keep = false;
            Time.time = Time.levelLoadTime = 0;
            Time.timeScale = 1;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Random is seeded with 1 on every start, so runs repeat exactly; Unity seeds it
            // differently on each run.
            Random.random = new System.Random(1);
            Cursor.lockState = CursorLockMode.None;
            Input.held.Clear();
            quit = false;
            pendingScene = null;
            Load(scene);
        }

        public static void Run(TextReader input)
        {
            string line;
            while (!quit && (line = input.ReadLine()) != null) Play(line);
        }

        // A line is one frame with its keys, buttons, mouse move and clicks, or a count of empty frames.
        public static void Play(string line)
        {
            int frames;
            if (int.TryParse(line.Trim(), out frames))
            {
                for (int i = 0; i < frames && !quit; i++) Frame(new string[0]);
            }
            else
            {
                Frame(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
        }

        static void Frame(string[] tokens)
        {
            var was = new HashSet<string>(Input.held);
            Input.held.Clear();
            Input.mouseX = Input.mouseY = 0;
            var ui = new List<string[]>();
            foreach (string token in tokens)
            {
                string[] pair = token.Split('=');
                if (pair[0] == "mouse")
                {
                    string[] xy = pair[1].Split(',');
                    Input.mouseX = float.Parse(xy[0], CultureInfo.InvariantCulture);
                    Input.mouseY = float.Parse(xy[1], CultureInfo.InvariantCulture);
                }
                else if (pair.Length > 1) ui.Add(pair);
                else Input.held.Add(token);
            }
            Input.down = new HashSet<string>(Input.held.Except(was));
            frame++;
            Time.time += Time.deltaTime;

            Each(m => { m.started = true; Call(m, "Start"); }, false);
            // FixedUpdate and the physics step run exactly once per frame here, whereas Unity runs
            // them zero or more times per frame depending on the fixed timestep.
            if (Time.timeScale > 0)
            {
                Each(m => Call(m, "FixedUpdate"));
                Physics.Simulate();
            }
            foreach (string[] pair in ui) Click(pair[0], pair[1]);
            Each(m => Call(m, "Update"));
            Each(m =>
            {
                foreach (Routine r in m.routines.ToArray())
                {
                    if (m.routines.Contains(r) && frame >= r.readyFrame && Time.time >= r.wakeAt) Step(m, r);
                }
            });
            Each(m => Call(m, "LateUpdate"));
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }
        }

        // click=NAME presses the active Button or flips the active Toggle of that name;
        // slider=NAME:VALUE sets the active Slider of that name.
        static void Click(string kind, string target)
        {
            string[] parts = target.Split(':');
            GameObject go = objects.FirstOrDefault(o => o.activeInHierarchy && o.name == parts[0]);
            if (go == null) return;
            if (kind == "slider")
            {
                go.GetComponent<UI.Slider>().value = float.Parse(parts[1], CultureInfo.InvariantCulture);
            }
            else if (go.GetComponent<UI.Toggle>() is UI.Toggle toggle)
            {
                toggle.isOn = !toggle.isOn;
            }
            else
            {
                go.GetComponent<UI.Button>()?.onClick.Invoke();
            }
        }

        static void Each(Action<MonoBehaviour> action, bool started = true)
        {
            foreach (MonoBehaviour m in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (m.enabled && !m.destroyed && m.gameObject.activeInHierarchy && m.started == started) action(m);
            }
        }

        static void Load(string name)
        {
            // An unknown name makes index -1, and the scene lookup below throws after the old
            // roots are already destroyed; Unity's SceneManager logs an error instead.
            int index = scenes.FindIndex(s => s.Key == name);
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keep) Object.Destroy(go);
            }
            activeScene = index;
            Time.levelLoadTime = Time.time;
            Print("scene " + name);
            building = true;
            scenes[index].Value();
            building = false;
            foreach (MonoBehaviour m in Object.FindObjectsOfType<MonoBehaviour>()) Awake(m);
        }

        internal static void Awake(GameObject go)
        {
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToArray()) Awake(m);
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active) Awake(child.gameObject);
            }
        }

        internal static void Awake(MonoBehaviour m)
        {
            if (m.awoken) return;
            m.awoken = true;
            Call(m, "Awake");
        }

        internal static void StopCoroutines(GameObject go)
        {
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>()) m.routines.Clear();
            foreach (Transform child in go.transform.children) StopCoroutines(child.gameObject);
        }

        // Runs a coroutine to its next yield: null waits a frame, WaitForSeconds scaled time, and a
        // nested IEnumerator runs in its place until it ends.
        internal static void Step(MonoBehaviour m, Routine r)
        {
            while (r.stack.Count > 0 && m.routines.Contains(r))
            {
                IEnumerator top = r.stack.Peek();
                if (!top.MoveNext())
                {
                    r.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                // Any other yielded value waits one frame here. Unity instead waits for a yielded
                // Coroutine to finish, and holds WaitForFixedUpdate and WaitForEndOfFrame to their
                // own points in the frame.
                WaitForSeconds wait = top.Current as WaitForSeconds;
                r.wakeAt = wait != null ? Time.time + wait.seconds : 0;
                r.readyFrame = frame + 1;
                return;
            }
            m.routines.Remove(r);
        }

        internal static void Send(GameObject go, string method, params object[] args)
        {
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToArray()) Call(m, method, args);
        }

        static void Call(MonoBehaviour m, string name, params object[] args)
        {
            string key = m.GetType().FullName + "." + name;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type type = m.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(name, declared);
                }
                methods[key] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(m, args);
            }
            catch (TargetInvocationException e)
            {
                // The exception escapes and ends the run, with its original stack kept; Unity
                // would log an exception thrown in a message and keep running the loop.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void Print(string line)
        {
            Console.WriteLine(line);
        }
    }
}
