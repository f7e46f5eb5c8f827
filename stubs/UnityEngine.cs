// Stand-in for the Unity engine, which is not on this machine: only the members the scripts call,
// and what the example and the tests need of the host. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            // Makes a bare object with only a Transform, unlike Unity, which copies the original's
            // components and children; the "(Clone)" suffix is as in Unity.
            return new GameObject(original.name + "(Clone)");
        }
    }

    public class GameObject : Object
    {
        private static readonly List<GameObject> all = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        // The newest object of that name, so that a scene built again is the one found.
        public static GameObject Find(string name)
        {
            // Inactive objects are found too, unlike Unity, whose GameObject.Find returns only
            // active ones.
            return all.FindLast(gameObject => gameObject.name == name);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Runs the component's Awake and then its Start, as the engine does.
        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            // Start runs here at once, unlike Unity, which calls it later, before the component's
            // first Update.
            foreach (string message in new[] { "Awake", "Start" })
                type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        // A '/' path of child names below this one; null when absent.
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string name in path.Split('/'))
                found = found?.children.Find(child => child.gameObject.name == name);
            return found;
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }

    public class MonoBehaviour : Component
    {
        // Runs the routine to its end at once: nothing here waits.
        public void StartCoroutine(IEnumerator routine)
        {
            // Yielded values such as WaitForSeconds or an AsyncOperation are passed over without
            // waiting, unlike Unity, which resumes the routine only once each is done.
            while (routine.MoveNext()) { }
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGBA(Color color)
        {
            return string.Concat(new[] { color.r, color.g, color.b, color.a }.Select(value => ((int)Math.Round(value * 255)).ToString("X2")));
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        private static int timeout;

        public static int sleepTimeout
        {
            get { return timeout; }
            set { timeout = value; Debug.Log("Screen sleep timeout: " + (value == SleepTimeout.NeverSleep ? "never sleep" : value.ToString())); }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    // The Resources folder beside the built program.
    public static class Resources
    {
        private static string FullPath(string path)
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", path);
        }

        public static T Load<T>(string path) where T : Object
        {
            string file = Directory.GetFiles(Path.GetDirectoryName(FullPath(path)), Path.GetFileName(path) + ".*").FirstOrDefault();
            // Any matching file is read as text, and any T other than TextAsset gives null, unlike
            // Unity, which loads the asset as its own type.
            return file == null ? null : new TextAsset(File.ReadAllText(file)) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Directory.GetFiles(FullPath(path), "*.png").Select(file => new Sprite { name = Path.GetFileNameWithoutExtension(file) }).OfType<T>().ToArray();
        }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds) { }
    }

    public class AsyncOperation { }

    // Handed on to System.Text.Json: public fields, as JsonUtility reads and writes them.
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Debug.Log("Scene loaded: " + sceneName);
            return new AsyncOperation();
        }
    }
}
