// Stand-in for the Unity engine, which is the host and cannot run here: a plain scene of game
// objects and components with the MonoBehaviour life cycle, Invoke and coroutines. Engine is
// the player loop that the example and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only the name, tag and position are copied in this stub; Unity's Instantiate copies
            // every component and child and also applies the rotation.
            GameObject copy = new GameObject(original.name + "(Clone)") { tag = ((GameObject)original).tag };
            copy.transform.position = position;
            return copy;
        }

        // The object leaves the scene at the end of the frame.
        public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (value) behaviour.Activate(); else behaviour.Deactivate();
            }
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // On an inactive object Awake and OnEnable wait until it is activated, as in a scene.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (active && component is MonoBehaviour behaviour) behaviour.Activate();
            return component;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// A tag that no object has gives an empty array here, whereas Unity throws for a tag that
        /// is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.active && o.tag == tag).ToArray();

        /// <summary>
        /// A method that no component has is skipped silently in this stub; Unity by default logs
        /// an error when a message finds no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component component in components.ToList())
            {
                MethodInfo method = component.GetType().GetMethod(methodName, Engine.AnyMethod);
                method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub: changing it calls neither OnEnable nor OnDisable, unlike
        /// Unity.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        private bool awake;
        internal bool started;

        // Engine messages are found by name, private ones too.
        internal void Call(string message) => GetType().GetMethod(message, Engine.AnyMethod)?.Invoke(this, null);

        internal void Activate()
        {
            if (!awake) { awake = true; Call("Awake"); }
            Call("OnEnable");
        }

        internal void Deactivate()
        {
            Call("OnDisable");
            Engine.coroutines.RemoveAll(c => c.owner == this);
        }

        // Runs the routine up to its first yield at once, as Unity does.
        public void StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
        }

        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)GetType().GetMethod(methodName, Engine.AnyMethod).Invoke(this, null));

        public void StopCoroutine(string methodName) => Engine.coroutines.RemoveAll(c => c.owner == this && c.routine.GetType().Name.StartsWith("<" + methodName + ">"));

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    internal class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        private int frame;
        private float until;

        // After null or WaitForFixedUpdate: the next frame; after WaitForSeconds: once that much
        // scaled time has passed.
        internal bool Due => Engine.frame > frame && Time.time + Engine.Tolerance >= until;

        internal void Step()
        {
            if (!routine.MoveNext()) { Engine.coroutines.Remove(this); return; }
            frame = Engine.frame;
            until = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }
    }

    public class Transform
    {
        /// <summary>
        /// Euler angles are kept exactly as set here, not wrapped into 0 to 360 as Unity does.
        /// </summary>
        public Vector3 position, eulerAngles;

        // No parenting here, so local and world positions are the same.
        public Vector3 localPosition { get => position; set => position = value; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    public struct Quaternion
    {
        public static Quaternion identity;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
    }

    public static class Time
    {
        public static float deltaTime, time, timeScale = 1;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForFixedUpdate { }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, int> triggers = new Dictionary<string, int>();

        /// <summary>
        /// Counts the calls for each name in this stub; Unity sets a trigger that its state machine
        /// then consumes.
        /// </summary>
        public void SetTrigger(string name) => triggers[name] = triggers.GetValueOrDefault(name) + 1;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true once set in this stub, even without a clip; in Unity it turns false
        /// when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void PlayOneShot(AudioClip clip) => isPlaying = true;
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Collision
    {
        public readonly GameObject gameObject;

        public Collision(GameObject other) { gameObject = other; }

        public Transform transform => gameObject.transform;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class CapsuleCollider : Collider { }

    public class CharacterController : Collider { }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public static class Application
    {
        public static string loadedLevelName, openedURL;

        /// <summary>
        /// Only records the name here; Unity actually loads the scene.
        /// </summary>
        public static void LoadLevel(string name) => loadedLevelName = name;

        public static void OpenURL(string url)
        {
            Debug.Log("Opening " + url);
            openedURL = url;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Ints only, kept in memory for the process; Unity's PlayerPrefs also stores floats and
        /// strings and saves them to disk.
        /// </summary>
        private static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // The player loop: frames of 0.02 s over the scene.
    public static class Engine
    {
        internal const BindingFlags AnyMethod = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal const float Tolerance = 0.001f;
        internal static readonly List<GameObject> objects = new List<GameObject>(), destroyed = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<Func<bool>> tweens = new List<Func<bool>>();
        internal static int frame;
        private static double elapsed;

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / 0.02f); i > 0; i--)
            {
                frame++;
                Time.deltaTime = 0.02f * Time.timeScale;
                elapsed += Time.deltaTime;
                Time.time = (float)elapsed;
                foreach (MonoBehaviour behaviour in objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList())
                {
                    if (!behaviour.started) { behaviour.started = true; behaviour.Call("Start"); }
                    behaviour.Call("Update");
                }
                // A tween returns false once it has ended.
                foreach (Func<bool> tween in tweens.ToList()) if (!tween()) tweens.Remove(tween);
                foreach (var due in invokes.Where(c => c.at <= Time.time + Tolerance).ToList())
                {
                    invokes.Remove(due);
                    due.owner.Call(due.method);
                }
                foreach (Coroutine coroutine in coroutines.Where(c => c.Due).ToList()) if (coroutines.Contains(coroutine)) coroutine.Step();
                foreach (GameObject gone in destroyed)
                {
                    objects.Remove(gone);
                    coroutines.RemoveAll(c => c.owner.gameObject == gone);
                    invokes.RemoveAll(c => c.owner.gameObject == gone);
                }
                destroyed.Clear();
            }
        }

        public static void Reset()
        {
            objects.Clear();
            destroyed.Clear();
            coroutines.Clear();
            invokes.Clear();
            tweens.Clear();
            PlayerPrefs.DeleteAll();
            elapsed = 0;
            Time.time = 0;
            Time.timeScale = 1;
        }
    }
}
