// Stand-in for the Unity engine, which can't be had here. It is not the engine and draws nothing: it
// holds only the members that src/, example/ and tests/ call, and Engine.Run plays the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;

        public static implicit operator bool(Object o) {
            return (object)o != null && !o.destroyed;
        }
    }

    public class GameObject : Object {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        /// <summary>
        /// Any string is taken as a tag here; Unity throws when a tag that is not defined in the
        /// project is set.
        /// </summary>
        public string name, tag = "Untagged";
        public int layer;
        public Transform transform;

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) {
            // Only the flag changes here; Unity also sends OnDisable or OnEnable to the object's
            // enabled behaviours.
            activeSelf = value;
        }

        public bool CompareTag(string tag) {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Send("Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object {
        public GameObject gameObject;

        public Transform transform {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        /// <summary>
        /// Calls the behaviour's own method of that name, private ones too, as the engine's messages do.
        /// </summary>
        internal void Send(string message, params object[] args) {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>
        /// Runs the routine at once up to its first yield; Engine.Run goes on with it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            coroutine.Step();
            Engine.coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public class Transform : Component {
        public Vector3 position, eulerAngles;

        /// <summary>
        /// There is no parenting, so the local position is the position.
        /// </summary>
        public Vector3 localPosition {
            get { return position; }
            set { position = value; }
        }

        public Vector3 forward {
            get { return TransformDirection(Vector3.forward); }
        }

        /// <summary>
        /// Turns by pitch (eulerAngles.x), then by yaw (eulerAngles.y); roll is left out.
        /// </summary>
        public Vector3 TransformDirection(Vector3 direction) {
            double pitch = eulerAngles.x * Math.PI / 180, yaw = eulerAngles.y * Math.PI / 180;
            double y = direction.y * Math.Cos(pitch) - direction.z * Math.Sin(pitch);
            double z = direction.y * Math.Sin(pitch) + direction.z * Math.Cos(pitch);
            return new Vector3((float)(direction.x * Math.Cos(yaw) + z * Math.Sin(yaw)), (float)y,
                (float)(z * Math.Cos(yaw) - direction.x * Math.Sin(yaw)));
        }
    }

    public class YieldInstruction { }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForFixedUpdate : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction {
        internal float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }

        public object Current {
            get { return null; }
        }

        public bool MoveNext() {
            return keepWaiting;
        }

        public void Reset() { }
    }

    public class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        private object wait;
        private int frame;
        private float until;

        internal void Step() {
            done = !routine.MoveNext();
            wait = routine.Current;
            frame = Time.frameCount;
            until = Time.time + ((wait as WaitForSeconds)?.seconds ?? 0f);
        }

        /// <summary>
        /// Whether what the routine yielded is over. Null and WaitForFixedUpdate wait for the next
        /// frame, WaitForEndOfFrame for the next pass over the coroutines.
        /// </summary>
        internal bool Ready() {
            if (wait is WaitForSeconds) {
                return Time.time >= until - 0.0001f;
            }
            if (wait is Coroutine other) {
                return other.done;
            }
            if (wait is IEnumerator inner) {
                // Here a nested routine is stepped once per pass and what it yields is not waited
                // on. Unity runs a yielded IEnumerator as a nested coroutine that honours its own
                // yields.
                return !inner.MoveNext();
            }
            return wait is WaitForEndOfFrame || Time.frameCount > frame;
        }
    }

    /// <summary>
    /// Stand-in only: the host's side of the engine.
    /// </summary>
    public static class Engine {
        internal static List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Plays frames of a fixed Time.deltaTime: Start, FixedUpdate, the physics step, Update, the
        /// agents, the coroutines, OnGUI, and at the end a scene load that was asked for.
        /// </summary>
        public static void Run(int frames) {
            for (int i = 0; i < frames; i++) {
                Time.frameCount++;
                foreach (MonoBehaviour behaviour in Live<MonoBehaviour>().Where(b => !b.started)) {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
                // This runs exactly one FixedUpdate per frame and no LateUpdate. Unity may run
                // FixedUpdate zero or several times per frame and calls LateUpdate after Update.
                Send("FixedUpdate");
                Physics.Step();
                Send("Update");
                foreach (NavMeshAgent agent in Live<NavMeshAgent>()) {
                    agent.Move();
                }
                // Counted anew each time: what starts during the pass is reached in it.
                for (int c = 0; c < coroutines.Count; c++) {
                    Coroutine coroutine = coroutines[c];
                    coroutine.done |= coroutine.owner.destroyed;
                    if (!coroutine.done && coroutine.Ready()) {
                        coroutine.Step();
                    }
                }
                coroutines.RemoveAll(c => c.done);
                Send("OnGUI");
                SceneManager.EndFrame();
            }
        }

        /// <summary>
        /// The components of that type on active objects, less disabled behaviours.
        /// </summary>
        internal static List<T> Live<T>(GameObject only = null) where T : Component {
            return GameObject.all.Where(o => o.activeSelf && (only == null || o == only))
                .SelectMany(o => o.components.OfType<T>())
                .Where(c => !(c is Behaviour b) || b.enabled).ToList();
        }

        internal static void Send(string message, GameObject only = null, params object[] args) {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>(only)) {
                behaviour.Send(message, args);
            }
        }
    }

    public static class Time {
        public static int frameCount { get; internal set; }

        public static float deltaTime {
            // This is a fixed 0.02 s; in Unity, deltaTime is the measured length of the last
            // frame.
            get { return 0.02f; }
        }

        public static float time {
            get { return frameCount * deltaTime; }
        }
    }

    public class Collider : Component {
        public bool isTrigger;
        public Vector3 center, size = new Vector3(1, 1, 1);

        /// <summary>
        /// These bounds ignore the transform's rotation, unlike Unity, where a box collider turns
        /// with its object.
        /// </summary>
        internal Vector3 Min {
            get { return transform.position + center - size / 2; }
        }

        internal Vector3 Max {
            get { return transform.position + center + size / 2; }
        }

        internal bool In(int layerMask) {
            return (layerMask & (1 << gameObject.layer)) != 0;
        }
    }

    public class BoxCollider : Collider { }

    public class Rigidbody : Component {
        public Vector3 velocity;
        public bool isKinematic;

        public void AddForce(Vector3 force) {
            // Mass is taken as 1 and the velocity changes at once. Unity divides by mass and
            // applies the force at its next physics step.
            velocity += force * Time.deltaTime;
        }
    }

    public struct RaycastHit {
        public Vector3 normal;
    }

    public static class Physics {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Moves the bodies that are not kinematic, pushes them out of solid colliders along the axis
        /// of least overlap, and sends the trigger messages.
        /// </summary>
        internal static void Step() {
            List<Collider> colliders = Engine.Live<Collider>();
            foreach (Rigidbody body in Engine.Live<Rigidbody>().Where(b => !b.isKinematic)) {
                body.velocity += gravity * Time.deltaTime;
                body.transform.position += body.velocity * Time.deltaTime;
                Collider own = body.GetComponent<Collider>();
                if (own == null || own.isTrigger) {
                    continue;
                }
                // Bodies are pushed out only of static solids, so two bodies pass through each
                // other and no OnCollision messages are sent. Unity resolves contacts between
                // bodies and sends those messages.
                foreach (Collider solid in colliders.Where(c => !c.isTrigger && c.GetComponent<Rigidbody>() == null)) {
                    PushOut(body, own, solid);
                }
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a, b) != null
                        && (a.GetComponent<Rigidbody>() != null || b.GetComponent<Rigidbody>() != null)) {
                        now.Add((a, b));
                    }
                }
            }
            foreach ((Collider a, Collider b) in now) {
                Message(touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter", a, b);
            }
            foreach ((Collider a, Collider b) in touching.Where(pair => !now.Contains(pair))) {
                Message("OnTriggerExit", a, b);
            }
            touching = now;
        }

        private static void Message(string message, Collider a, Collider b) {
            Engine.Send(message, a.gameObject, b);
            Engine.Send(message, b.gameObject, a);
        }

        /// <summary>
        /// The shift along each axis that takes a out of b, or null where they don't overlap.
        /// </summary>
        private static Vector3? Overlap(Collider a, Collider b) {
            Vector3 shift = new Vector3();
            for (int k = 0; k < 3; k++) {
                float up = b.Max[k] - a.Min[k], down = a.Max[k] - b.Min[k];
                if (up <= 0 || down <= 0) {
                    return null;
                }
                shift[k] = up < down ? up : -down;
            }
            return shift;
        }

        private static void PushOut(Rigidbody body, Collider own, Collider solid) {
            Vector3? overlap = Overlap(own, solid);
            if (overlap == null) {
                return;
            }
            Vector3 shift = overlap.Value, position = body.transform.position, velocity = body.velocity;
            int axis = Enumerable.Range(0, 3).OrderBy(k => Math.Abs(shift[k])).First();
            position[axis] += shift[axis];
            velocity[axis] = 0;
            body.transform.position = position;
            body.velocity = velocity;
        }

        /// <summary>
        /// Hits the nearest box of the mask that the ray enters within maxDistance; a ray that starts
        /// inside a box doesn't hit it.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = new RaycastHit();
            bool hit = false;
            foreach (Collider c in Engine.Live<Collider>().Where(c => c.In(layerMask))) {
                float enter = 0, exit = float.MaxValue;
                int axis = -1;
                for (int k = 0; k < 3; k++) {
                    if (direction[k] == 0) {
                        exit = origin[k] <= c.Min[k] || origin[k] >= c.Max[k] ? -1 : exit;
                        continue;
                    }
                    // These distances are measured in lengths of direction, since it is not
                    // normalized; a direction of length 2 hits a box 10 away at 5. Unity
                    // normalizes direction, so its maxDistance is in world units.
                    float t0 = (c.Min[k] - origin[k]) / direction[k], t1 = (c.Max[k] - origin[k]) / direction[k];
                    if (Math.Min(t0, t1) > enter) {
                        enter = Math.Min(t0, t1);
                        axis = k;
                    }
                    exit = Math.Min(exit, Math.Max(t0, t1));
                }
                if (axis >= 0 && enter <= exit && enter <= maxDistance) {
                    maxDistance = enter;
                    hit = true;
                    hitInfo.normal = new Vector3();
                    hitInfo.normal[axis] = -Math.Sign(direction[axis]);
                }
            }
            return hit;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
            return Engine.Live<Collider>().Where(c => c.In(layerMask)
                && (new Vector3(Math.Clamp(position.x, c.Min.x, c.Max.x), Math.Clamp(position.y, c.Min.y, c.Max.y),
                    Math.Clamp(position.z, c.Min.z, c.Max.z)) - position).sqrMagnitude <= radius * radius).ToArray();
        }
    }

    public struct LayerMask {
        private static Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 } };
        public int value;

        public static implicit operator int(LayerMask mask) {
            return mask.value;
        }

        public static implicit operator LayerMask(int value) {
            return new LayerMask { value = value };
        }

        /// <summary>
        /// Each new name takes the next free user layer, from 8 on.
        /// </summary>
        public static int NameToLayer(string layerName) {
            if (!layers.ContainsKey(layerName)) {
                // Unity returns -1 for a name not defined in the project. Here the first new name
                // after Default gets 1 + 7 = 8, and the next gets 9.
                layers[layerName] = layers.Count + 7;
            }
            return layers[layerName];
        }
    }

    public class Animator : Behaviour {
        private Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) {
            parameters[name] = value;
        }

        public void SetFloat(string name, float value) {
            parameters[name] = value;
        }

        public void SetTrigger(string name) {
            parameters[name] = true;
        }
    }

    public class Camera : Behaviour {
        /// <summary>
        /// A perspective projection along the camera's forward, with a vertical field of view of 60.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position) {
            Vector3 d = position - transform.position;
            float depth = Vector3.Dot(d, transform.forward);
            float height = 2f * depth * (float)Math.Tan(Math.PI / 6);
            return new Vector3(0.5f + Vector3.Dot(d, transform.TransformDirection(Vector3.right)) / (height * Screen.width / Screen.height),
                0.5f + Vector3.Dot(d, transform.TransformDirection(Vector3.up)) / height, depth);
        }
    }

    public class Texture : Object { }

    public class Material : Object {
        public Color color = Color.white;
    }

    public class MeshRenderer : Component {
        /// <summary>
        /// The getter hands out this very array; Unity's materials returns a new array of instanced
        /// materials on each call.
        /// </summary>
        public Material[] materials = { new Material() };

        public Material material {
            get { return materials[0]; }
            set { materials[0] = value; }
        }
    }

    public struct Rect {
        public Rect(float x, float y, float width, float height) { }
    }

    public static class Screen {
        public static readonly int width = 1280, height = 720;
    }

    /// <summary>
    /// The renderer is not rebuilt: drawing draws nothing.
    /// </summary>
    public static class GUI {
        public static Color color = Color.white;

        public static void DrawTexture(Rect position, Texture image) { }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.Error.WriteLine(message);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class PlayerPrefs {
        private static Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) {
            return values.ContainsKey(key);
        }

        public static string GetString(string key) {
            return values.TryGetValue(key, out object value) ? (string)value : "";
        }

        public static float GetFloat(string key) {
            return values.TryGetValue(key, out object value) ? (float)value : 0f;
        }

        public static void SetString(string key, string value) {
            values[key] = value;
        }

        public static void SetFloat(string key, float value) {
            values[key] = value;
        }

        public static void SetInt(string key, int value) {
            values[key] = value;
        }

        public static void DeleteAll() {
            values.Clear();
        }
    }

    public static class Mathf {
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Lerp(float a, float b, float t) {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }

        public static float Atan2(float y, float x) {
            return (float)Math.Atan2(y, x);
        }

        /// <summary>
        /// A critically damped spring toward target along the shorter way round, solved exactly over
        /// one frame.
        /// </summary>
        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime) {
            // Unity shifts target to within 180 of current and returns a value near current. This
            // returns a value near target: current 350 and target 10 give gap -20 and a first
            // result near -10, where Unity gives one near 350.
            float gap = ((current - target) % 360f + 540f) % 360f - 180f, omega = 2f / smoothTime;
            float pull = (currentVelocity + omega * gap) * Time.deltaTime, decay = (float)Math.Exp(-omega * Time.deltaTime);
            currentVelocity = (currentVelocity - omega * pull) * decay;
            return target + (gap + pull) * decay;
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }

        public float sqrMagnitude {
            get { return x * x + y * y + z * z; }
        }

        public float magnitude {
            get { return (float)Math.Sqrt(sqrMagnitude); }
        }

        internal float this[int axis] {
            get { return axis == 0 ? x : axis == 1 ? y : z; }
            set {
                if (axis == 0) x = value; else if (axis == 1) y = value; else z = value;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static float Dot(Vector3 a, Vector3 b) {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        /// <summary>
        /// The unsigned angle in degrees; 0 where either vector is zero.
        /// </summary>
        public static float Angle(Vector3 from, Vector3 to) {
            float lengths = from.magnitude * to.magnitude;
            return lengths == 0 ? 0 : (float)(Math.Acos(Math.Clamp(Dot(from, to) / lengths, -1f, 1f)) * Mathf.Rad2Deg);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }

        public static Color Lerp(Color a, Color b, float t) {
            t = Math.Clamp(t, 0f, 1f);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a);
        }
    }
}

namespace UnityEngine.AI {
    /// <summary>
    /// There is no navmesh: with a path the agent goes straight to its destination at speed, keeping
    /// its height, and drops the path on arrival; without one it moves by the velocity last set.
    /// </summary>
    public class NavMeshAgent : Behaviour {
        public float speed = 3.5f, acceleration = 8f;
        public Vector3 velocity;
        private Vector3 destination;

        public bool hasPath { get; private set; }

        public float remainingDistance {
            get { return hasPath ? Flat(destination - transform.position).magnitude : 0f; }
        }

        public bool SetDestination(Vector3 target) {
            if (!enabled) {
                return false;
            }
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath() {
            hasPath = false;
        }

        internal void Move() {
            Vector3 way = Flat(destination - transform.position);
            if (hasPath && way.magnitude <= speed * Time.deltaTime) {
                transform.position += way;
                velocity = new Vector3();
                hasPath = false;
            } else {
                // The agent moves at full speed at once and never uses acceleration. Unity's agent
                // speeds up by acceleration and brakes near its destination.
                velocity = hasPath ? way / way.magnitude * speed : velocity;
                transform.position += velocity * Time.deltaTime;
            }
        }

        private static Vector3 Flat(Vector3 v) {
            return new Vector3(v.x, 0, v.z);
        }
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name;
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager {
        private static Scene active;
        private static string pending;

        /// <summary>
        /// Raised when a load has taken effect; the host builds the scene here.
        /// </summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() {
            return active;
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName) {
            pending = sceneName;
        }

        internal static void EndFrame() {
            if (pending == null) {
                return;
            }
            foreach (GameObject o in GameObject.all) {
                // No OnDisable or OnDestroy is sent here, as Unity sends to the behaviours of an
                // unloaded scene.
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }
            GameObject.all.Clear();
            Physics.touching.Clear();
            active = new Scene { name = pending };
            pending = null;
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
