// Stand-in for the Unity engine, not Unity: only the members that the scripts under src/ call, with plain
// box physics and no drawing, and Engine, through which the host's part builds the scenes and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        /// <summary>
        /// The default struct here has w 0, unlike Unity's identity with w 1; in this stub
        /// Instantiate ignores rotation anyway.
        /// </summary>
        public static Quaternion identity => new Quaternion();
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

        public static Color operator +(Color p, Color q) => new Color(p.r + q.r, p.g + q.g, p.b + q.b, p.a + q.a);
        public static Color operator -(Color p, Color q) => new Color(p.r - q.r, p.g - q.g, p.b - q.b, p.a - q.a);
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);

        /// <summary>
        /// A negative t stays negative after % here and is returned as is, whereas Unity's PingPong
        /// wraps it into 0 to length.
        /// </summary>
        public static float PingPong(float t, float length)
        {
            t %= 2 * length;
            return t < length ? t : 2 * length - t;
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 every frame in this stub, while Unity's deltaTime is the measured time of
        /// the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    // The host holds keys down by name in held ("mouse 0", "space"); each frame reads them once.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static readonly HashSet<string> held = new HashSet<string>();
        static HashSet<string> now = new HashSet<string>(), before = new HashSet<string>();

        internal static void NextFrame()
        {
            before = now;
            now = new HashSet<string>(held);
        }

        public static bool GetKey(string name) => now.Contains(name);
        public static bool GetKeyDown(string name) => now.Contains(name) && !before.Contains(name);
        public static bool GetKeyUp(string name) => !now.Contains(name) && before.Contains(name);
        public static bool GetMouseButtonDown(int button) => GetKeyDown("mouse " + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp("mouse " + button);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : (object)a == b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// In this stub only the top object is copied, without its children, which Unity also
        /// copies. The rotation is ignored, and components are shallow MemberwiseClone copies, so
        /// lists and arrays are shared, whereas Unity copies serialized fields.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = new GameObject(original.name + "(Clone)") { tag = original.tag };
            clone.transform.position = position;
            foreach (Component component in original.components.Skip(1))
            {
                Component copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                if (copy is MeshRenderer renderer)
                {
                    renderer.material = new Material { color = renderer.material.color };
                }
                clone.components.Add(copy);
            }
            foreach (MonoBehaviour behaviour in clone.components.OfType<MonoBehaviour>())
            {
                behaviour.Call("Awake");
            }
            return clone;
        }

        public static void Destroy(Object obj) => Engine.destroying.Add((GameObject)obj);
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        internal bool kept, prefab;
        internal readonly List<Component> components = new List<Component>();

        // A prefab is not in the scene: it is not updated nor found, and is only copied by Instantiate.
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            this.prefab = prefab;
            components.Add(new Transform { gameObject = this });
            if (!prefab)
            {
                Engine.objects.Add(this);
            }
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (!prefab && component is MonoBehaviour behaviour)
            {
                behaviour.Call("Awake");
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name && o.activeInHierarchy);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 eulerAngles;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 keep = position;
                parentTransform = value;
                position = keep;
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// Angles add up unwrapped in this stub, so -180 reads back as -180, where Unity's
        /// eulerAngles stays within 0 to 360.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) => eulerAngles += new Vector3(xAngle, yAngle, zAngle);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        internal object Call(string methodName, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        public void Invoke(string methodName, float time) => Engine.waiting.Add((this, Time.time + time, () => Call(methodName)));
        public void StartCoroutine(string methodName) => Engine.Resume(this, (IEnumerator)Call(methodName));
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public float mass = 1;
        internal Vector3 force;

        public void AddForce(Vector3 force) => this.force += force;
    }

    // A box as large as size around its object's position, not turned with it.
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;

        internal bool Overlaps(Collider other)
        {
            Vector3 gap = transform.position - other.transform.position;
            Vector3 reach = (size + other.size) * 0.5f;
            return Mathf.Abs(gap.x) < reach.x && Mathf.Abs(gap.y) < reach.y && Mathf.Abs(gap.z) < reach.z;
        }
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public struct JointSpring
    {
        public float spring, damper, targetPosition;
    }

    /// <summary>
    /// In this stub the joint only holds its spring; nothing turns the body, unlike Unity.
    /// </summary>
    public class HingeJoint : Component
    {
        public JointSpring spring;
    }

    public class Material
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    // A perspective camera looking along +z.
    public class Camera : Component
    {
        public float fieldOfView = 60;
        public int pixelWidth = 800, pixelHeight = 600;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float perPixel = position.z * (float)Math.Tan(fieldOfView * Math.PI / 360) / (pixelHeight / 2f);
            return transform.position + new Vector3((position.x - pixelWidth / 2f) * perPixel, (position.y - pixelHeight / 2f) * perPixel, position.z);
        }
    }

    // Unity's own part: the host registers how each scene is built, loads the first one and calls Frame until quit.
    public static class Engine
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static bool quit;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroying = new List<GameObject>();
        // Invokes and coroutines, each run once Time.time reaches its time, unless its behaviour is destroyed.
        internal static readonly List<(MonoBehaviour owner, float at, Action run)> waiting = new List<(MonoBehaviour, float, Action)>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        internal static string loading;

        public static void Frame()
        {
            Time.time += Time.deltaTime;
            Input.NextFrame();
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            Send("FixedUpdate");
            Physics();
            Send("Update");
            var due = waiting.FindAll(w => w.at <= Time.time);
            waiting.RemoveAll(w => w.at <= Time.time);
            foreach (var w in due.FindAll(w => !w.owner.destroyed))
            {
                w.run();
            }
            destroying.ForEach(Remove);
            destroying.Clear();
            if (loading != null)
            {
                string scene = loading;
                loading = null;
                objects.Where(o => !o.kept).ToList().ForEach(Remove);
                scenes[scene]();
            }
        }

        // Clears the scene, kept objects too, for a new start.
        public static void Reset()
        {
            objects.ToList().ForEach(Remove);
            waiting.Clear();
            touching.Clear();
            loading = null;
            quit = false;
            Time.time = 0;
            Input.held.Clear();
            Input.NextFrame();
            Input.NextFrame();
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                waiting.Add((owner, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0), () => Resume(owner, routine)));
            }
        }

        static List<MonoBehaviour> Behaviours() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
            {
                behaviour.Call(message);
            }
        }

        static void Send(GameObject target, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>())
            {
                behaviour.Call(message, argument);
            }
        }

        static void Remove(GameObject o)
        {
            o.destroyed = true;
            o.components.ForEach(c => c.destroyed = true);
            objects.Remove(o);
        }

        // Moves each rigidbody one fixed step, then tells the scripts of both objects what its box meets.
        static void Physics()
        {
            List<GameObject> active = objects.FindAll(o => o.activeInHierarchy);
            List<Collider> colliders = active.SelectMany(o => o.components.OfType<Collider>()).ToList();
            foreach (Rigidbody body in active.SelectMany(o => o.components.OfType<Rigidbody>()).ToList())
            {
                if (body.useGravity)
                {
                    body.velocity += new Vector3(0, -9.81f, 0) * Time.deltaTime;
                }
                body.velocity += body.force * (Time.deltaTime / body.mass);
                body.force = Vector3.zero;
                body.transform.position += body.velocity * Time.deltaTime;
                Collider own = body.GetComponent<Collider>();
                if (own == null)
                {
                    continue;
                }
                foreach (Collider other in colliders)
                {
                    bool before = touching.Contains((own, other));
                    if (other == own || !own.Overlaps(other))
                    {
                        touching.Remove((own, other));
                        continue;
                    }
                    touching.Add((own, other));
                    if (own.isTrigger || other.isTrigger)
                    {
                        // Unlike Unity, no OnTriggerExit is ever sent here; the pair only leaves
                        // touching.
                        foreach (string message in before ? new[] { "OnTriggerStay" } : new[] { "OnTriggerEnter", "OnTriggerStay" })
                        {
                            Send(own.gameObject, message, other);
                            Send(other.gameObject, message, own);
                        }
                        continue;
                    }
                    // A solid hit only stops the moving body in this stub, with no push-out or
                    // bounce, and no OnCollisionStay or Exit follows, unlike Unity.
                    body.velocity = Vector3.zero;
                    if (!before)
                    {
                        Send(own.gameObject, "OnCollisionEnter", new Collision { gameObject = other.gameObject });
                        Send(other.gameObject, "OnCollisionEnter", new Collision { gameObject = own.gameObject });
                    }
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.loading = sceneName;
    }
}
