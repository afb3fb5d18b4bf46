// Stand-in for the Unity engine (UnityEngine), headless: a scene graph of GameObjects and
// components with only the members that the game's scripts call. Engine.cs holds the host's side:
// frames, the virtual clock, coroutines, Instantiate and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // Takes effect at the end of the frame, as in Unity.
        public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);
        /// <summary>
        /// Only a GameObject can be cloned here; Unity also accepts a component, clones its object
        /// and returns the copied component, but this cast throws.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.Clone((GameObject)(Object)original);
        public static T FindObjectOfType<T>() => Engine.Objects(false).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        internal Object Copy() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (inScene) Engine.roots.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        /// <summary>
        /// Unlike Unity, adding a component runs no Awake or OnEnable; Start follows in the next
        /// Engine.Tick.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Engine.Tree(this, false).SelectMany(g => g.components).OfType<T>().ToArray();

        // "A/B" is a path: B under A; a name that holds "/" matches as a whole too.
        public static GameObject Find(string name) => Engine.Objects(false).FirstOrDefault(g => Named(g, name));
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Objects(false).Where(g => g.tag == tag).ToArray();

        static bool Named(GameObject g, string path) => g.name == path || path.EndsWith("/" + g.name) &&
            g.transform.parent != null && Named(g.transform.parent.gameObject, path.Substring(0, path.Length - g.name.Length - 1));
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; internal set; }

        /// <summary>
        /// worldPositionStays is ignored, as no positions exist; a null parent throws here, while
        /// Unity makes the object a root.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (parent != null) parent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parent = newParent;
            newParent.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs to the first yield at once; the rest runs in later frames.
        public void StartCoroutine(IEnumerator routine) => Engine.Step(new Engine.Routine { owner = this, body = routine });

        public void StartCoroutine(string methodName, object value = null)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            StartCoroutine((IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value }));
        }

        public void StopAllCoroutines() => Engine.Stop(this);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class HideInInspector : Attribute { }

    public static class Random { }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 0.125 seconds per frame, where Unity's value varies, so Time.time is the frame
        /// count times 0.125: frame 8 reads 1 second.
        /// </summary>
        public static float deltaTime => 0.125f;
        public static float time => Engine.frame * deltaTime;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "ChatStory");

        public static string persistentDataPath
        {
            // Unity's persistentDataPath is read-only; this setter lets a test point saves at its
            // own folder.
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set => dataPath = value;
        }

        public static void OpenURL(string url) => Console.WriteLine("open URL: " + url);
        public static void Quit() => Engine.quit = true;
    }

    public static class Resources
    {
        // The host's Resources folder; a PNG there is a Sprite named after its file.
        static readonly string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object, new() =>
            File.Exists(Path.Combine(folder, path + ".png")) ? new T { name = Path.GetFileName(path) } : null;

        /// <summary>
        /// Covers scene objects only, inactive ones included; Unity's version also returns assets
        /// such as prefabs.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() => Engine.Objects(true).OfType<T>().ToArray();
    }

    // Unity's rules: public fields; a null list is written as [] and a null string as "".
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => Node(obj).ToJsonString();

        static JsonNode Node(object value)
        {
            if (value is string || value.GetType().IsPrimitive) return JsonSerializer.SerializeToNode(value);
            if (value is IList list) return new JsonArray(list.Cast<object>().Select(Node).ToArray());
            JsonObject node = new JsonObject();
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                node[field.Name] = Node(field.GetValue(value) ?? (field.FieldType == typeof(string) ? "" : Activator.CreateInstance(field.FieldType)));
            return node;
        }

        // Sets the fields that the JSON holds and leaves the others as they are.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonObject node = JsonNode.Parse(json).AsObject();
            foreach (FieldInfo field in objectToOverwrite.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (node.TryGetPropertyValue(field.Name, out JsonNode value))
                    field.SetValue(objectToOverwrite, value.Deserialize(field.FieldType, options));
        }
    }
}
