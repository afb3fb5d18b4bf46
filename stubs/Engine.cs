// Stand-in for the Unity engine's player loop, as the host drives it: the build list and scene
// loading, Start and Update, coroutines on a virtual clock (no sleeping), deferred Destroy and
// Instantiate. Prefabs are assets outside the scene: Find, Start and Update never see them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public bool done;
            public int frame;
            public float wakeAt;
        }

        // The host's build list: a name and the code that builds the scene.
        public static readonly List<(string name, Action build)> buildList = new List<(string, Action)>();
        public static bool quit;
        internal static int frame, sceneIndex;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static (int index, AsyncOperation operation)? loading;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        public static bool Busy => routines.Count > 0 || loading != null;

        // Marks a prefab: an asset, not a scene object.
        public static GameObject Prefab(GameObject gameObject)
        {
            roots.Remove(gameObject);
            return gameObject;
        }

        /// <summary>
        /// Unlike a Unity scene change, the old objects are only dropped from the roots: no
        /// OnDisable or OnDestroy runs, and Engine.frame, and so Time.time, keeps counting.
        /// </summary>
        public static void LoadScene(int index)
        {
            quit = false;
            roots.Clear();
            routines.ForEach(r => r.done = true);
            routines.Clear();
            started.Clear();
            doomed.Clear();
            sceneIndex = index;
            buildList[index].build();
        }

        // The key reads as down in the next frame only.
        public static void PressKey(KeyCode key) => keys.Add(key);

        /// <summary>
        /// One frame: a pending scene load, Start for new behaviours, Update, coroutine steps, then
        /// deferred destroys; unlike Unity, Awake, OnEnable, LateUpdate and OnDestroy are never
        /// called.
        /// </summary>
        public static void Tick()
        {
            frame++;
            if (loading is var (index, operation))
            {
                loading = null;
                LoadScene(index);
                operation.isDone = true;
            }
            List<MonoBehaviour> fresh;
            while ((fresh = Live().Where(started.Add).ToList()).Count > 0)
                fresh.ForEach(b => Call(b, "Start"));
            Live().ToList().ForEach(b => Call(b, "Update"));
            keys.Clear();
            // Routines keep stepping here while their owner is inactive or disabled, whereas Unity
            // stops a behaviour's coroutines when its GameObject is deactivated.
            foreach (Routine routine in routines.ToList())
                if (!routine.done && frame > routine.frame && Time.time >= routine.wakeAt) Step(routine);
            foreach (GameObject gameObject in doomed.ToList())
            {
                if (gameObject.transform.parent != null) gameObject.transform.parent.children.Remove(gameObject.transform);
                else roots.Remove(gameObject);
                Tree(gameObject, true).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList().ForEach(Stop);
            }
            doomed.Clear();
        }

        internal static IEnumerable<GameObject> Objects(bool includeInactive) => roots.ToList().SelectMany(r => Tree(r, includeInactive));

        internal static IEnumerable<GameObject> Tree(GameObject gameObject, bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeSelf) yield break;
            yield return gameObject;
            foreach (Transform child in gameObject.transform)
                foreach (GameObject g in Tree(child.gameObject, includeInactive))
                    yield return g;
        }

        static IEnumerable<MonoBehaviour> Live() => Objects(false).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled);

        static void Call(MonoBehaviour behaviour, string method) =>
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);

        internal static void Step(Routine routine)
        {
            if (!routines.Contains(routine)) routines.Add(routine);
            if (!routine.body.MoveNext() || routine.done)
            {
                routine.done = true;
                routines.Remove(routine);
                return;
            }
            routine.frame = frame;
            routine.wakeAt = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds - 0.001f : 0;
        }

        internal static void Stop(MonoBehaviour owner)
        {
            foreach (Routine routine in routines.Where(r => r.owner == owner)) routine.done = true;
            routines.RemoveAll(r => r.owner == owner);
        }

        // Clones the hierarchy and its components, copies list fields, and points references into
        // the original hierarchy (scene-wired Button listeners too) at their clones.
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
            GameObject root = Copy(original, null, clones);
            foreach (Component component in clones.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(component, Remap(field.GetValue(component), clones));
            root.name += "(Clone)";
            roots.Add(root);
            return root;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> clones)
        {
            GameObject copy = new GameObject(original.name, false) { tag = original.tag, active = original.active };
            clones[original] = copy;
            clones[original.transform] = copy.transform;
            foreach (Component component in original.components.Skip(1))
            {
                Component clone = (Component)component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
                clones[component] = clone;
            }
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (Transform child in original.transform) Copy(child.gameObject, copy.transform, clones);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> clones)
        {
            switch (value)
            {
                case Object obj:
                    return clones.TryGetValue(obj, out Object clone) ? clone : obj;
                case UnityEvent unityEvent:
                    return unityEvent.Remap(o => (Object)Remap(o, clones));
                case IList list:
                    IList copy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) copy.Add(Remap(item, clones));
                    return copy;
                default:
                    return value;
            }
        }
    }
}
