// Stand-in for the Unity engine: objects, scripts and the calls the engine makes to them, time,
// logging, maths, randomness and the animator. Not Unity; only what the scripts and the host use.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static void Destroy(GameObject gameObject)
        {
            Engine.objects.Remove(gameObject);
            gameObject.components.ForEach(component => component.Call("OnDestroy"));
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (activeSelf)
            {
                component.Call("Awake");
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        // Scripts' engine calls are private methods found by name, as Unity does.
        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        // One frame: Start before a script's first Update, then Update, for enabled scripts on
        // active objects; then time moves on.
        public static void Frame(float deltaTime = 0.1f)
        {
            foreach (MonoBehaviour script in Running().Where(script => !script.started))
            {
                script.started = true;
                script.Call("Start");
            }
            foreach (MonoBehaviour script in Running())
            {
                script.Call("Update");
            }
            Time.time += deltaTime;
        }

        private static MonoBehaviour[] Running()
        {
            return objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(script => script.enabled).ToArray();
        }

        // Empties the scene and sets time and devices back, for a host that starts again.
        public static void Reset()
        {
            objects.Clear();
            Time.time = 0;
            Microphone.devices = new[] { "Microphone" };
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
        public static void LogError(object message) => System.Console.WriteLine("Error: " + message);
    }

    public static class Mathf
    {
        public static float Sqrt(float f) => (float)System.Math.Sqrt(f);
        public static int CeilToInt(float f) => (int)System.Math.Ceiling(f);
        public static float Clamp(float value, float min, float max) => System.Math.Clamp(value, min, max);
        public static float Abs(float f) => System.Math.Abs(f);
        public static int Min(int a, int b) => System.Math.Min(a, b);
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        // The int form excludes max; the float form includes both ends.
        public static int Range(int min, int max) => generator.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * (generator.Next(16777217) / 16777216f);
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        // The state that Play left it in, for the host to read.
        public string state { get; private set; }

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
        public void Play(string stateName) => state = stateName;
    }

    public class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : System.Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }
}
