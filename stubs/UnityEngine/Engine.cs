// A stand-in for Unity: the part of the engine that runs the scripts. It keeps the loaded scene's
// objects, calls the lifecycle methods in Unity's order, runs frames of 0.02 s, loads scenes from
// builders that the start registers, and plays the player's commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static bool SceneLoaded;
        internal static bool quitRequested;
        internal static string activeScene = "";
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        private static readonly List<GameObject> sceneObjects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool loading;
        private static bool inFrame;
        private static string pendingScene;

        internal static void Register(GameObject go)
        {
            if (!go.isAsset)
                sceneObjects.Add(go);
        }

        internal static void Register(Component component)
        {
            if (component is Behaviour behaviour && !component.gameObject.isAsset)
                behaviours.Add(behaviour);
        }

        /// <summary>
        /// Brings a behaviour's lifecycle up to date: a first Awake once its object is active, then
        /// OnEnable or OnDisable as it turns on or off. Assets and a scene still being built wait.
        /// </summary>
        internal static void Refresh(Behaviour b)
        {
            // In Unity, AddComponent on an active object calls Awake and OnEnable before it
            // returns. Here a behaviour added while a scene is being built waits until the builder
            // has finished, so its fields are already set.
            if (loading || b.gameObject.isAsset || b.isDestroyed)
                return;

            if (b.gameObject.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }

            bool running = b.gameObject.activeInHierarchy && b.enabled && !b.isDestroyed;
            if (running && !b.enabledCalled)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
            }
            else if (!running)
            {
                Disable(b);
            }
        }

        internal static void Activate(GameObject root)
        {
            foreach (Behaviour b in root.GetComponentsInChildren<Behaviour>(true))
                Refresh(b);
        }

        internal static void Call(Behaviour b, string methodName)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(Behaviour); t = t.BaseType)
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public |
                                                     BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                methods[(type, methodName)] = method;
            }

            if (method == null)
                return;

            try
            {
                method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception in a script is logged and the frame goes on.
                Exception inner = e.InnerException ?? e;
                Console.WriteLine($"Error: {inner.GetType().Name}: {inner.Message} ({type.Name}.{methodName})");
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!pendingDestroys.Contains(obj))
                pendingDestroys.Add(obj);
        }

        internal static void RequestLoad(string sceneName)
        {
            // Outside a frame, the scene loads here at once; Unity's SceneManager.LoadScene
            // completes the load only in the next frame.
            if (inFrame)
                pendingScene = sceneName;
            else
                LoadNow(sceneName);
        }

        /// <summary>
        /// Destroys the scene's objects, runs the builder, then wakes every active behaviour: all
        /// fields are set before any lifecycle call.
        /// </summary>
        private static void LoadNow(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out Action builder))
            {
                Debug.LogError($"Scene '{sceneName}' is not registered.");
                return;
            }

            SceneLoaded = true;
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (go.transform.parent == null)
                    DestroyNow(go);
            }

            pendingDestroys.Clear();
            activeScene = sceneName;

            loading = true;
            try
            {
                builder();
            }
            finally
            {
                loading = false;
            }

            foreach (Behaviour b in behaviours.ToArray())
                Refresh(b);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
                return;

            if (obj is GameObject go)
            {
                foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>(true))
                    Retire(b);

                go.transform.parent?.children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (obj is Component component)
            {
                if (component is Behaviour b)
                    Retire(b);

                component.gameObject.components.Remove(component);
                component.isDestroyed = true;
                behaviours.Remove(component as Behaviour);
            }
            else
            {
                obj.isDestroyed = true;
            }
        }

        private static void Disable(Behaviour b)
        {
            if (!b.enabledCalled)
                return;

            b.enabledCalled = false;
            Call(b, "OnDisable");
        }

        /// <summary>
        /// OnDisable, then OnDestroy on a behaviour that had woken, as Unity does when it goes.
        /// </summary>
        private static void Retire(Behaviour b)
        {
            Disable(b);
            if (b.awoken)
                Call(b, "OnDestroy");
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                MarkDestroyed(child.gameObject);

            foreach (Component component in go.components)
            {
                component.isDestroyed = true;
                behaviours.Remove(component as Behaviour);
            }

            go.isDestroyed = true;
            sceneObjects.Remove(go);
        }

        /// <summary>
        /// Start for behaviours new since the last frame, Update, LateUpdate, then the pending
        /// destroys, then a pending scene load.
        /// </summary>
        internal static void Frame()
        {
            inFrame = true;
            bool startedAny = true;
            while (startedAny)
            {
                startedAny = false;
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (!b.started && b.enabledCalled && !b.isDestroyed)
                    {
                        b.started = true;
                        startedAny = true;
                        Call(b, "Start");
                    }
                }
            }

            RunStarted("Update");
            RunStarted("LateUpdate");
            inFrame = false;

            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object obj in batch)
                    DestroyNow(obj);
            }

            Input.keysDown.Clear();
            Input.mouseButtonsDown.Clear();

            if (pendingScene != null)
            {
                string sceneName = pendingScene;
                pendingScene = null;
                LoadNow(sceneName);
            }
        }

        private static void RunStarted(string methodName)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started && b.enabledCalled && !b.isDestroyed)
                    Call(b, methodName);
            }
        }

        /// <summary>
        /// Unity's Camera.main returns an enabled camera tagged MainCamera. This one ignores tags
        /// and returns the first enabled camera on an active object, in registration order.
        /// </summary>
        internal static Camera FindMainCamera()
        {
            foreach (GameObject go in sceneObjects)
            {
                Camera camera = go.GetComponent<Camera>();
                if (camera != null && camera.enabled && go.activeInHierarchy)
                    return camera;
            }

            return null;
        }

        internal static IEnumerable<GameObject> SceneObjects => sceneObjects.ToArray();

        internal static IEnumerable<Behaviour> Behaviours => behaviours.ToArray();
    }

    /// <summary>
    /// What Unity's player does here: the start registers its scenes, loads the first and hands
    /// over the player's commands, one a line.
    /// </summary>
    public static class Player
    {
        public static void RegisterScene(string sceneName, Action builder)
        {
            Engine.builders[sceneName] = builder;
        }

        /// <summary>
        /// Clears the input, the quit request and the time scale, seeds Random anew, then loads
        /// the scene.
        /// </summary>
        public static void Start(string sceneName)
        {
            Engine.quitRequested = false;
            // Random gets the same seed on every start here, so runs repeat; Unity seeds it
            // differently on each launch.
            Random.generator = new System.Random(Random.Seed);
            Time.timeScale = 1f;
            Input.keysDown.Clear();
            Input.mouseButtonsDown.Clear();
            Input.axes.Clear();
            Input.mousePosition = Vector3.zero;
            SceneManagement.SceneManager.LoadScene(sceneName);
        }

        /// <summary>
        /// Plays commands until the input ends or the game quits.
        /// </summary>
        public static void Run(TextReader input)
        {
            string line;
            while (!Engine.quitRequested && (line = input.ReadLine()) != null)
                Execute(line);
        }

        private static void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return;

            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();

            try
            {
                if (!TryExecute(command, argument))
                    Console.WriteLine($"Unknown command: {line}");
            }
            catch (FormatException)
            {
                Console.WriteLine($"Unknown command: {line}");
            }
        }

        private static bool TryExecute(string command, string argument)
        {
            switch (command)
            {
                case "point":
                    string[] xz = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (xz.Length != 2)
                        return false;
                    Camera camera = Camera.main;
                    if (camera == null)
                        Console.WriteLine("No camera in this scene.");
                    else
                        Input.mousePosition = camera.WorldToScreenPoint(new Vector3(Number(xz[0]), 0f, Number(xz[1])));
                    return true;

                case "click":
                    if (argument != "" && argument != "0" && argument != "1")
                        return false;
                    Input.mouseButtonsDown.Add(argument == "1" ? 1 : 0);
                    Engine.Frame();
                    return true;

                case "key":
                    if (!Enum.TryParse(argument, out KeyCode key) || key == KeyCode.None)
                        return false;
                    Input.keysDown.Add(key);
                    Engine.Frame();
                    return true;

                case "axis":
                    int split = argument.LastIndexOf(' ');
                    if (split <= 0)
                        return false;
                    Input.axes[argument.Substring(0, split)] = Number(argument.Substring(split + 1));
                    return true;

                case "button":
                    Button button = FindButton(argument);
                    if (button == null)
                    {
                        Console.WriteLine($"No active button: {argument}");
                        return true;
                    }
                    button.onClick.Invoke();
                    Engine.Frame();
                    return true;

                case "wait":
                    int frames = (int)Math.Round(Number(argument) / Time.FrameSeconds);
                    for (int i = 0; i < frames && !Engine.quitRequested; i++)
                        Engine.Frame();
                    return true;

                case "look":
                    Look();
                    return true;

                case "gizmos":
                    foreach (Behaviour b in Engine.Behaviours)
                    {
                        if (b.enabledCalled)
                            Engine.Call(b, "OnDrawGizmos");
                    }
                    return true;

                default:
                    return false;
            }
        }

        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        private static Button FindButton(string text)
        {
            foreach (GameObject go in Engine.SceneObjects)
            {
                Button button = go.GetComponent<Button>();
                if (button == null || !button.enabled || !go.activeInHierarchy)
                    continue;

                if (go.name.StartsWith(text, StringComparison.Ordinal))
                    return button;

                foreach (TMP_Text label in go.GetComponentsInChildren<TMP_Text>())
                {
                    if (label.enabled && label.text.StartsWith(text, StringComparison.Ordinal))
                        return button;
                }
            }

            return null;
        }

        private static void Look()
        {
            Camera camera = Camera.main;
            if (camera != null)
                Console.WriteLine($"Camera at {camera.transform.position}");

            foreach (GameObject go in Engine.SceneObjects)
            {
                if (!go.activeInHierarchy)
                    continue;

                Renderer renderer = go.GetComponent<Renderer>();
                if (renderer != null && renderer.enabled)
                    Console.WriteLine($"{PathOf(go)} at {go.transform.position} {renderer.ShownColor}");

                TMP_Text label = go.GetComponent<TMP_Text>();
                if (label != null && label.enabled)
                    Console.WriteLine($"{PathOf(go)}: {label.text.Replace('\n', ' ')}");
            }
        }

        private static string PathOf(GameObject go) =>
            go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
    }
}
