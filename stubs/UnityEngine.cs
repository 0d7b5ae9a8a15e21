// Stand-in for the Unity engine, which is not rebuilt: only the types and members that the exam
// scripts use, and a frame loop that runs them as the engine would. Nothing is rendered, no sound is
// played and there is no physics: the host (example/) moves the car and sends the trigger messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            AddComponent<Transform>();
        }

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        internal IEnumerable<MonoBehaviour> scripts => components.OfType<MonoBehaviour>();

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// A Transform added, such as a RectTransform, takes the place of the one the object had.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            if (component is Transform added)
            {
                components.Remove(transform);
                transform = added;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Finds an active object only.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return Engine.objects.FirstOrDefault(o => o.activeSelf && o.tag == tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
    }

    /// <summary>
    /// Nothing is parented here, so the local position is the position.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Vector3 localPosition { get => position; set => position = value; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        /// <summary>
        /// Turns the transform towards the target; there is no rendering, so no rotation is kept.
        /// </summary>
        public void LookAt(Vector3 target)
        {
        }
    }

    public class RectTransform : Transform
    {
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0, 1);
    }

    public class Collider : Component
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    /// <summary>
    /// No sound is played: a source plays from Play until Stop.
    /// </summary>
    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }
        public bool loop { get; set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Camera : Component
    {
        public float depth { get; set; }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine up to its first yield and keeps it for the frame loop.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(routine);
        }

        /// <summary>
        /// Starts the routine that the method of that name returns for the value; StopCoroutine stops
        /// it by that name.
        /// </summary>
        public void StartCoroutine(string methodName, object value)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            Engine.Resume((IEnumerator)method.Invoke(this, new[] { value }), (this, methodName));
        }

        /// <summary>
        /// Stops the routines of this script that were started by that name.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
            Engine.routines.RemoveAll(r => Equals(r.key, (this, methodName)));
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Mathf
    {
        /// <summary>
        /// Rounds half to even, as the engine does.
        /// </summary>
        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }
    }

    public class WaitForSeconds
    {
        internal readonly double steps;

        public WaitForSeconds(float seconds)
        {
            steps = Math.Round(seconds / Engine.FixedDeltaTime);
        }
    }

    /// <summary>
    /// Not the engine's API: the part that the engine does for scripts, driven by the host. Time is
    /// counted in whole fixed steps of scaled time, so a wait of one second resumes on time.
    /// </summary>
    public static class Engine
    {
        public const double FixedDeltaTime = 0.02;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(IEnumerator routine, double due, object key)> routines = new List<(IEnumerator, double, object)>();
        static double now;

        /// <summary>
        /// Unloads the scene: no objects, no coroutines, time back to 0 and running.
        /// </summary>
        public static void Clear()
        {
            objects.Clear();
            routines.Clear();
            now = 0;
            Time.timeScale = 1;
        }

        /// <summary>
        /// Sends Start once to each script, when the scene is loaded.
        /// </summary>
        public static void Start()
        {
            SendAll("Start");
        }

        /// <summary>
        /// One frame of one fixed step: FixedUpdate while time runs, Update, the coroutines that are
        /// due, LateUpdate.
        /// </summary>
        public static void Frame()
        {
            now += Time.timeScale;
            if (Time.timeScale > 0)
            {
                SendAll("FixedUpdate");
            }
            SendAll("Update");
            foreach (var due in routines.Where(r => r.due <= now).ToList())
            {
                routines.Remove(due);
                Resume(due.routine, due.key);
            }
            SendAll("LateUpdate");
        }

        /// <summary>
        /// Calls the method of that name, private ones included, on each script of the object. An
        /// exception that a script throws is logged and the loop goes on.
        /// </summary>
        public static void Send(GameObject target, string message, params object[] args)
        {
            foreach (MonoBehaviour script in target.scripts)
            {
                MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (method == null || method.GetParameters().Length != args.Length)
                {
                    continue;
                }
                try
                {
                    method.Invoke(script, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                }
            }
        }

        static void SendAll(string message)
        {
            foreach (GameObject active in objects.Where(o => o.activeSelf))
            {
                Send(active, message);
            }
        }

        /// <summary>
        /// The key, where there is one, lets the routine be stopped by the name it was started by.
        /// </summary>
        internal static void Resume(IEnumerator routine, object key = null)
        {
            try
            {
                if (routine.MoveNext())
                {
                    routines.Add((routine, now + ((WaitForSeconds)routine.Current).steps, key));
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.GetType().Name + ": " + e.Message);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; }
    }

    public class RawImage : Component
    {
    }

    public class Slider : Component
    {
        public float value { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// There are no scenes here: loading one logs the scene that the engine would load.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Debug.Log("LoadScene: " + sceneName);
        }
    }
}
