// Stand-in for the Unity engine: input, time, logging, scenes and the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum KeyCode { Backspace }

    public enum CursorLockMode { None, Locked }

    // The host sets the keys held ("right", "mouse 0", ...) and the axes for each frame.
    public static class Input
    {
        public static readonly HashSet<string> keys = new HashSet<string>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        /// <summary>
        /// Always the screen centre here, where Unity reports the pointer's position.
        /// </summary>
        public static Vector3 mousePosition => new Vector3(Camera.width / 2, Camera.height / 2, 0);
        public static bool GetKey(string name) => keys.Contains(name);
        /// <summary>
        /// Same as GetKey here: it is true while the key is held, not only in the frame it went
        /// down as in Unity. Game.Run holds each key for one frame.
        /// </summary>
        public static bool GetKeyDown(string name) => keys.Contains(name);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key.ToString().ToLowerInvariant());
        public static bool GetMouseButtonDown(int button) => keys.Contains("mouse " + button);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step every frame, where Unity measures the real frame time.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; private set; }
        internal static void Tick() => time += deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Application
    {
        public static bool isPlaying = true;
        /// <summary>
        /// Only clears the flag that the host's loops check, whereas Unity's Quit closes the
        /// player.
        /// </summary>
        public static void Quit() => isPlaying = false;
    }

    public static class PlayerLoop
    {
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // One frame of 0.02 s.
        public static void RunFrame()
        {
            Time.Tick();
            Each(b => !b.started, b => { b.started = true; Send(b, "Start"); });
            Each(b => b.started, b => Send(b, "FixedUpdate"));
            Physics.Step();
            Each(b => b.started, b => Send(b, "Update"));
            foreach (var entry in routines.ToArray())
                if (entry.owner.destroyed)
                    routines.Remove(entry);
                else if (Time.time >= entry.at - 0.001f)
                {
                    routines.Remove(entry);
                    Resume(entry.owner, entry.routine);
                }
            Each(b => b.started, b => Send(b, "LateUpdate"));
            Flush();
        }

        // Carries out the destroys and the scene load asked for.
        public static void Flush()
        {
            foreach (var g in doomed)
                Remove(g);
            doomed.Clear();
            if (SceneManager.pending == null)
                return;
            foreach (var g in GameObject.all.ToArray())
                Remove(g);
            SceneManager.active = SceneManager.pending;
            SceneManager.pending = null;
            SceneManager.builders[SceneManager.active]();
        }

        static void Remove(GameObject g)
        {
            foreach (var child in g.transform.children.ToArray())
                Remove(child.gameObject);
            g.transform.Attach(null);
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            GameObject.all.Remove(g);
        }

        static void Each(Func<MonoBehaviour, bool> which, Action<MonoBehaviour> act)
        {
            foreach (var g in GameObject.all.ToArray())
                foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                    if (g.InPlay && b.enabled && which(b))
                        act(b);
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                    routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
            catch (Exception e) { Console.WriteLine(e); }
        }

        // Calls the message by name, private methods included; an exception is printed and play goes on.
        internal static void Send(MonoBehaviour behaviour, string message, object argument = null)
        {
            var key = (behaviour.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { method?.Invoke(behaviour, method.GetParameters().Length > 0 ? new[] { argument } : null); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pending, active;
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static Scene GetActiveScene() => new Scene { name = active };
    }
}
