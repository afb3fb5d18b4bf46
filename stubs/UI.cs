// Stand-in for Unity's UI, events and scene loading (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.SceneManagement) and for TextMesh Pro (TMPro): the called members, headless.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        // The host's side: a listener wired in the scene, as the Inspector stores it.
        public void AddPersistentListener(Object target, string method, params object[] args) => persistent.Add((target, method, args));

        public void Invoke()
        {
            foreach (var (target, method, args) in persistent.ToList()) target.GetType().GetMethod(method).Invoke(target, args);
            foreach (UnityAction call in listeners.ToList()) call();
        }

        // A clone keeps the scene-wired listeners, pointed through the map; listeners added by code stay behind.
        internal UnityEvent Remap(Func<Object, Object> map) =>
            new UnityEvent { persistent = persistent.Select(p => (map(p.target), p.method, p.args)).ToList() };
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Scrollbar : Behaviour
    {
        public float value;
    }

    public class ScrollRect : Behaviour
    {
        public Scrollbar verticalScrollbar;
        public float verticalNormalizedPosition { set => verticalScrollbar.value = value; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(Engine.buildList.FindIndex(s => s.name == sceneName));

        // The scene is replaced at the start of the next frame.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation operation = new AsyncOperation();
            Engine.loading = (sceneBuildIndex, operation);
            return operation;
        }

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.sceneIndex };
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
        public UnityEngine.Color color = new UnityEngine.Color(1, 1, 1, 1);
    }
}
