// Stand-in for the Unity engine (UnityEngine): GameObjects with components and their messages, the
// frame loop, logging, the application, preferences, the keyboard and a flat floor for physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        /// <summary>
        /// Only a GameObject is queued for destruction here; destroying a component does nothing,
        /// unlike Unity, which removes that component at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject g) Engine.doomed.Add(g);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var t = (target as GameObject ?? ((Component)target).gameObject).transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.sceneName = Engine.Kept;
        }

        /// <summary>
        /// The original must be a GameObject: a component fails the cast here, unlike Unity, which
        /// clones the component's whole object and returns the matching component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
            => (T)(Object)Engine.Clone((GameObject)(Object)original, parent);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal string sceneName;

        public Transform transform { get; internal set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal GameObject() { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            transform.SetParent(null);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Engine.Notify(this, !was);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is MonoBehaviour m) m.Live(true);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// Inactive children are searched too, unlike Unity's default, which skips inactive
        /// objects.
        /// </summary>
        public T GetComponentInChildren<T>()
            => Engine.Tree(this).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled sends no OnEnable or OnDisable here, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, live, started;

        internal void Live(bool on)
        {
            if (!on)
            {
                if (live) { live = false; Send("OnDisable"); }
                return;
            }
            if (!gameObject.activeInHierarchy) return;
            if (!awoken) { awoken = true; Send("Awake"); }
            if (!live && enabled && gameObject.activeInHierarchy) { live = true; Send("OnEnable"); }
        }

        // Messages are found by name, private ones included, as Unity does.
        internal void Send(string message)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                messages[key] = method;
            }
            try { method?.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.Write(e.InnerException, LogType.Exception); }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// Position is stored as given and does not follow the parent, unlike Unity, where a child
        /// moves with its parent.
        /// </summary>
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public void SetParent(Transform p)
        {
            if (parent != null) parent.children.Remove(this); else Engine.roots.Remove(gameObject);
            parent = p;
            if (p != null) p.children.Add(this);
            else
            {
                Engine.roots.Add(gameObject);
                gameObject.sceneName = SceneManager.active.name;
            }
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    /// <summary>
    /// The player loop that the start drives: one call to Frame is one frame.
    /// </summary>
    public static class Engine
    {
        internal const string Kept = "DontDestroyOnLoad";
        public static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> downs = new HashSet<KeyCode>();
        static HashSet<KeyCode> fresh = new HashSet<KeyCode>();

        internal static IEnumerable<GameObject> Tree(GameObject g)
            => new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        public static IEnumerable<GameObject> All() => roots.ToList().SelectMany(Tree);

        public static void Key(KeyCode key, bool down)
        {
            if (!down) held.Remove(key);
            else if (held.Add(key)) fresh.Add(key);
        }

        public static void Frame()
        {
            SceneManager.Load();
            downs = fresh;
            fresh = new HashSet<KeyCode>();
            InputSystem.InputAction.Poll();
            var scripts = All().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var m in scripts)
                if (m.live && m.enabled && !m.started) { m.started = true; m.Send("Start"); }
            foreach (var m in scripts)
                if (m.live && m.enabled && m.started) m.Send("Update");
            foreach (var g in doomed.ToList()) DestroyNow(g);
            doomed.Clear();
        }

        internal static void Notify(GameObject g, bool on)
        {
            foreach (var m in g.components.OfType<MonoBehaviour>().ToList()) m.Live(on);
            foreach (var c in g.transform.children.ToList())
                if (c.gameObject.activeSelf) Notify(c.gameObject, on);
        }

        internal static void DestroyNow(GameObject g)
        {
            if (g.destroyed) return;
            if (g.activeInHierarchy) Notify(g, false);
            foreach (var x in Tree(g).ToList())
            {
                foreach (var m in x.components.OfType<MonoBehaviour>().ToList())
                    if (m.awoken) m.Send("OnDestroy");
                x.destroyed = true;
                x.components.ForEach(c => c.destroyed = true);
            }
            if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform); else roots.Remove(g);
        }

        // Clones the object with its children and components; fields that point inside the
        // original are re-pointed into the clone, and each UnityEvent gets its own copy.
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var copy = Copy(original, map);
            foreach (var c in Tree(copy).SelectMany(g => g.components))
                for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(c);
                        if (v != null && map.TryGetValue(v, out var n)) f.SetValue(c, n);
                        else if (v is Events.UnityEventBase e) f.SetValue(c, e.Copy());
                    }
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent);
            if (copy.activeInHierarchy) Notify(copy, true);
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            var g = new GameObject { name = original.name, activeSelf = original.activeSelf };
            map[original] = g;
            foreach (var c in original.components)
            {
                var k = c.Copy();
                k.gameObject = g;
                map[c] = k;
                g.components.Add(k);
            }
            g.transform = (Transform)map[original.transform];
            g.transform.children = new List<Transform>();
            foreach (var child in original.transform.children)
            {
                var cg = Copy(child.gameObject, map);
                cg.transform.parent = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogError(object message) => Write(message, LogType.Error);

        internal static void Write(object message, LogType type)
        {
            Console.WriteLine(message);
            Application.Log(message?.ToString(), type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        public static bool isFocused => true;

        /// <summary>
        /// Listeners always get an empty stack trace here, unlike Unity, which passes the logging
        /// call's trace.
        /// </summary>
        internal static void Log(string condition, LogType type) => logMessageReceived?.Invoke(condition, "", type);

        public static void Quit()
        {
            quitting?.Invoke();
            Environment.Exit(0);
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed sixtieth of a second however long the frame took, unlike Unity, which measures
        /// each frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    /// <summary>
    /// Strings kept in the JSON file that UNITY_PREFS_FILE names.
    /// </summary>
    public static class PlayerPrefs
    {
        static string FilePath => Environment.GetEnvironmentVariable("UNITY_PREFS_FILE") ?? Path.Combine(Path.GetTempPath(), "unity-prefs.json");

        static Dictionary<string, string> Read() => File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "") => Read().TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            var prefs = Read();
            prefs[key] = value;
            // Each set writes the file at once, unlike Unity, which writes preferences to disk on
            // Save or on quitting.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    public enum KeyCode { Backspace, Escape, Space, Slash, A, D, S, W, LeftShift }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.downs.Contains(key);
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    /// <summary>
    /// The world is a flat floor at height 0 on the Default layer (layer 0).
    /// </summary>
    public static class Physics
    {
        /// <summary>
        /// Only height and the Default layer bit count; x, z and the trigger setting are ignored,
        /// unlike Unity's test against real colliders.
        /// </summary>
        public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => position.y - radius <= 0 && (layerMask & 1) != 0;
    }

    public class CharacterController : Component
    {
        /// <summary>
        /// Collides only with the floor by clamping height to 0 and returns nothing, unlike Unity's
        /// Move, which slides along colliders and returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion)
        {
            var p = transform.position + motion;
            if (p.y < 0) p.y = 0;
            transform.position = p;
        }
    }
}
