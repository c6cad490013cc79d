// Stand-in for the Unity engine (not the engine itself): the frame loop, scenes, messages and
// coroutines that the host steps, so that the game's scripts run in a console program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: it registers scenes in build order and steps frames.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Each frame advances the clocks by this fixed step, whereas Unity's frame time varies.
        /// </summary>
        public static float step = 0.02f;
        public static float realTime;
        public static int frame;
        public static int scene = -1;
        public static bool quit;
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly List<MonoBehaviour> asleep = new List<MonoBehaviour>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static readonly HashSet<string> pressed = new HashSet<string>();
        internal static bool building;

        /// <summary>
        /// Destroys every object, kept ones too, and forgets the scenes and the clock.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject o in objects.ToList())
            {
                o.Kill();
            }
            scenes.Clear();
            loads.Clear();
            doomed.Clear();
            pressed.Clear();
            Time.time = realTime = frame = 0;
            Time.timeScale = 1;
            quit = false;
        }

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        public static GameObject Prefab(string name) => new GameObject(name, true);

        /// <summary>
        /// Holds a button down for the next frame.
        /// </summary>
        public static void Press(string button) => pressed.Add(button);

        public static void Trigger(GameObject target, Collider2D other)
        {
            foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>())
            {
                Send(b, "OnTriggerEnter2D", other);
            }
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / step); i > 0 && !quit; i--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frame++;
            Awaken();
            foreach (MonoBehaviour b in Running())
            {
                if (!b.started && b.Running)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in Running())
            {
                if (b.started && b.Running)
                {
                    Send(b, "Update");
                }
            }
            foreach (Routine r in routines.ToList())
            {
                bool ready = r.wait switch
                {
                    WaitForSeconds w => Time.time >= w.end,
                    WaitForSecondsRealtime w => realTime >= w.end,
                    _ => frame > r.frame
                };
                if (ready && routines.Contains(r))
                {
                    Resume(r);
                }
            }
            foreach (AsyncOperation op in loads.ToList())
            {
                op.Advance();
            }
            pressed.Clear();
            realTime += step;
            Time.time += step * Time.timeScale;
            foreach (GameObject o in doomed)
            {
                o.Kill();
            }
            doomed.Clear();
        }

        /// <summary>
        /// Replaces every object but the kept ones with the scene at this build index.
        /// </summary>
        public static void Load(int index)
        {
            foreach (GameObject o in objects.Where(o => !o.Kept).ToList())
            {
                o.Kill();
            }
            scene = index;
            building = true;
            scenes[index].build();
            building = false;
            Awaken();
            foreach (MonoBehaviour b in Running())
            {
                Send(b, "OnLevelWasLoaded", index);
            }
        }

        static List<MonoBehaviour> Running() =>
            objects.SelectMany(o => o.GetComponents<MonoBehaviour>()).Where(b => b.Running).ToList();

        /// <summary>
        /// Sends Awake to behaviours added while their object is active, once building is over.
        /// </summary>
        internal static void Awaken()
        {
            if (building)
            {
                return;
            }
            building = true;
            for (int i = 0; i < asleep.Count; i++)
            {
                MonoBehaviour b = asleep[i];
                if (b.destroyed || b.gameObject.activeInHierarchy)
                {
                    asleep.RemoveAt(i--);
                    if (b.Running)
                    {
                        Send(b, "Awake");
                    }
                }
            }
            building = false;
        }

        /// <summary>
        /// Calls a message method by name, as the engine does; what it throws is logged.
        /// </summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(b, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Resume(Routine r)
        {
            bool more = false;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            r.wait = r.body.Current;
            r.frame = frame;
            if (!more)
            {
                routines.Remove(r);
            }
        }
    }

    internal class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public object wait;
        public int frame;
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this has no allowSceneActivation or completed event, and
    /// progress and isDone are plain fields.
    /// </summary>
    public class AsyncOperation
    {
        public float progress;
        public bool isDone;
        internal int scene;

        /// <summary>
        /// Climbs to 0.9 over three frames, then swaps the scene in on the next.
        /// </summary>
        internal void Advance()
        {
            if (progress < 0.9f)
            {
                progress = Math.Min(0.9f, progress + 0.3f);
                return;
            }
            Engine.loads.Remove(this);
            Engine.Load(scene);
            progress = 1;
            isDone = true;
        }
    }

    public class WaitForSeconds
    {
        internal float end;

        /// <summary>
        /// The deadline is fixed when this object is made, not when it is yielded as in Unity, so
        /// one instance yielded twice waits only once.
        /// </summary>
        public WaitForSeconds(float seconds) => end = Time.time + seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal float end;

        public WaitForSecondsRealtime(float seconds) => end = Engine.realTime + seconds;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // This matches only the registered name; Unity also accepts a scene path.
            int index = Engine.scenes.FindIndex(s => s.name == sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' is not in the build");
                return null;
            }
            AsyncOperation op = new AsyncOperation { scene = index };
            Engine.loads.Add(op);
            return op;
        }

        /// <summary>
        /// Before the first Load the index is -1 and this throws, whereas Unity always has an
        /// active scene.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { name = Engine.scenes[Engine.scene].name, buildIndex = Engine.scene };
    }
}
