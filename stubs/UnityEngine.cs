// Stand-in for the Unity engine (not the engine itself): the objects, components and values that
// the game's scripts use, each doing its part for real with only the members the project calls.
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
        internal bool destroyed;

        static bool Alive(Object o) => o is not null && !o.destroyed;

        /// <summary>
        /// A destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b) => a is null || b is null ? !Alive(a) && !Alive(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => Alive(o);

        /// <summary>
        /// Takes effect at the end of the frame; until then the object gets no more messages.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // The cast makes destroying a component throw, whereas Unity destroys just that
            // component.
            GameObject o = (GameObject)obj;
            o.dying = true;
            Engine.doomed.Add(o);
        }

        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        /// <summary>
        /// Makes a live copy in the active scene: new components with the original's public fields,
        /// and copies of its children.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            bool wasBuilding = Engine.building;
            Engine.building = true;
            GameObject copy = Copy(original);
            copy.name += "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.building = wasBuilding;
            Engine.Awaken();
            return copy;
        }

        static GameObject Copy(GameObject original)
        {
            // Only public fields are copied, and lists and other references stay shared with the
            // original. Unity also clones serialized lists and private serialized fields, and
            // points references within the object at the copy.
            GameObject copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            foreach (Component c in original.components.Skip(1))
            {
                Component made = copy.AddComponent(c.GetType());
                foreach (FieldInfo f in c.GetType().GetFields().Where(f => !f.IsStatic))
                {
                    f.SetValue(made, f.GetValue(c));
                }
            }
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject).transform.SetParent(copy.transform);
            }
            return copy;
        }

        public static T FindObjectOfType<T>() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, kept, dying;
        readonly bool prefab;

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            this.prefab = prefab;
            transform = AddComponent<Transform>();
            if (!prefab)
            {
                Engine.objects.Add(this);
            }
        }

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool Doomed => dying || transform.parent != null && transform.parent.gameObject.Doomed;

        internal bool Kept => kept || transform.parent != null && transform.parent.gameObject.Kept;

        public void SetActive(bool value)
        {
            // Unity would also send OnEnable or OnDisable here; this stub only runs any Awake
            // calls that are waiting.
            active = value;
            Engine.Awaken();
        }

        /// <summary>
        /// This matches the whole name only, whereas Unity also reads a slash as a path.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Creates the component's null lists and serializable classes, as the serialiser does, and
        /// wakes it on an active object outside the prefabs.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            Serialize(c);
            components.Add(c);
            if (!prefab && c is MonoBehaviour b)
            {
                Engine.asleep.Add(b);
                Engine.Awaken();
            }
            return c;
        }

        static void Serialize(object o)
        {
            foreach (FieldInfo f in o.GetType().GetFields().Where(f => !f.IsStatic && f.GetValue(o) == null))
            {
                Type t = f.FieldType;
                if ((t.IsDefined(typeof(SerializableAttribute)) || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && t.IsClass && t != typeof(string) && !t.IsSubclassOf(typeof(Object)))
                {
                    f.SetValue(o, Activator.CreateInstance(t));
                    Serialize(f.GetValue(o));
                }
            }
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        internal void Kill()
        {
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            Engine.objects.Remove(this);
            Engine.routines.RemoveAll(r => ReferenceEquals(r.owner.gameObject, this));
            transform.children.ToList().ForEach(t => t.gameObject.Kill());
            transform.parent?.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Transform : Component
    {
        Vector3 place;
        /// <summary>
        /// This is a plain field, so changing it turns no children, unlike Unity.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// World position; moving an object moves its children with it.
        /// </summary>
        public Vector3 position
        {
            get => place;
            set
            {
                children.ForEach(c => c.position += value - place);
                place = value;
            }
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Root indices here count every root object, kept ones too, whereas Unity counts within
        /// each scene.
        /// </summary>
        public int GetSiblingIndex() => parent != null
            ? parent.children.IndexOf(this)
            : Engine.objects.Where(o => o.transform.parent == null).ToList().IndexOf(gameObject);

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field: Unity sends OnEnable and OnDisable when it changes, but this stub
        /// does not.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal bool Running => enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.Doomed;

        /// <summary>
        /// Runs the routine to its first yield now and resumes it each frame when its wait is over.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Unity returns a Coroutine and refuses to start one on an inactive object; this stub
            // returns nothing and starts it anyway.
            Routine r = new Routine { owner = this, body = routine };
            Engine.routines.Add(r);
            Engine.Resume(r);
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Vector3 size = new Vector3(1, 1, 0);
        public string sortingLayerName = "Default";
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float started = float.MinValue;

        public void Play() => started = Engine.realTime;

        /// <summary>
        /// Only real time since Play counts here; looping, pausing and Stop are absent.
        /// </summary>
        public bool isPlaying => clip != null && Engine.realTime < started + clip.length;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>
        /// Orthographic: the screen's height spans twice orthographicSize around the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 at = transform.position;
            return new Vector3(at.x + (p.x - Screen.width / 2f) * unit, at.y + (p.y - Screen.height / 2f) * unit, at.z + p.z);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1;
        }

        public override string ToString() => $"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1;
        public static Color ambientLight;
    }

    public static class Screen
    {
        public static int width = 800, height = 600;
    }

    public static class Time
    {
        public static float time;
        public static float timeScale = 1;
    }

    public static class Input
    {
        public static Vector3 mousePosition;

        public static bool GetButtonDown(string buttonName) => Engine.pressed.Contains(buttonName);
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// The folder named by PERSISTENT_DATA_PATH, or ~/.local/share/Program.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program")).FullName;

        public static void Quit() => Engine.quit = true;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json with fields included also writes public properties and ignores
        /// [Serializable]. Unity's JsonUtility writes fields only, including private
        /// [SerializeField] ones.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class MultilineAttribute : Attribute
    {
    }
}

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        readonly List<Action> calls = new List<Action>();

        public void AddListener(Action call) => calls.Add(call);

        public void Invoke() => calls.ForEach(call => call());
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float value;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.PostProcessing
{
    public class PostProcessingModel
    {
        public bool enabled;
    }

    public class PostProcessingProfile : Object
    {
        public PostProcessingModel dithering = new PostProcessingModel();
        public PostProcessingModel vignette = new PostProcessingModel();
        public PostProcessingModel bloom = new PostProcessingModel();
    }
}
