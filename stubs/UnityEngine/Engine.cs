// Stand-in for the Unity engine, a host that is not had here. It holds only the members that Magnifrog's
// scripts call, each doing the least that lets them run as they would in Unity, and the frame loop (Host).
// No renderer is rebuilt: Host.Print writes as text what a player would see and hear.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only a GameObject is destroyed here; a component passed in is ignored, whereas Unity
        /// removes that component from its object.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject) Host.destroyed.Add(gameObject);
        }

        // a fresh copy of the prefab and its children; fields that pointed inside the prefab point inside the copy
        public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, original.transform.rotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(null, copies);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Component component in copies.Values.OfType<Component>())
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object inCopy))
                            field.SetValue(component, inCopy);
            Host.Print("appears: " + copy.name + " at " + copy.transform.position);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            transform.parent = parent?.transform;
            parent?.transform.children.Add(transform);
            Host.scene.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public string path => transform.parent == null ? name : transform.parent.gameObject.path + "/" + name;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (transform.parent == null || transform.parent.gameObject.activeInHierarchy)
                Host.Print((value ? "shown: " : "hidden: ") + path);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Matches the bare name only, whereas Unity's Find also takes a path with slashes and
        /// walks the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Host.scene.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));

        internal void SendMessage(string method, params object[] args)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) behaviour.Send(method, args);
        }

        internal GameObject Copy(GameObject parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(name, parent) { active = active };
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            copies[this] = copy;
            copies[transform] = copy.transform;
            foreach (Component component in components.Skip(1))
            {
                Component clone = component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in transform.children) child.gameObject.Copy(copy, copies);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component Clone() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal int stage; // 0 new, 1 awake, 2 started

        public void StartCoroutine(IEnumerator routine)
        {
            // Starts even on an inactive object, which Unity refuses with an error.
            if (routine.MoveNext()) Host.coroutines.Add((this, routine));
        }

        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));

        // script methods are found by name, private ones too, as Unity does
        internal void Send(string method, params object[] args)
        {
            MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { info?.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// A plain world position: moving a parent leaves its children where they are, unlike
        /// Unity, where children follow their parent.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation;
        public Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        public void Rotate(float x, float y, float z) => rotation = Quaternion.Euler(rotation.eulerAngles + new Vector3(x, y, z));

        // turns the forward axis toward the target, the up axis toward worldUp (Euler angles of that basis)
        public void LookAt(Vector3 target, Vector3 worldUp)
        {
            Vector3 f = (target - position).normalized;
            Vector3 r = new Vector3(worldUp.y * f.z - worldUp.z * f.y, worldUp.z * f.x - worldUp.x * f.z, worldUp.x * f.y - worldUp.y * f.x).normalized;
            float upY = f.z * r.x - f.x * r.z;
            rotation = Quaternion.Euler(-MathF.Asin(f.y) * 57.29578f, MathF.Atan2(f.x, f.z) * 57.29578f, MathF.Atan2(r.y, upY) * 57.29578f);
        }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    // The host's part: the scene and its frame loop. Tests step it with Frame; the start runs it in real time with Run.
    public static class Host
    {
        public static readonly List<GameObject> scene = new List<GameObject>();
        public static bool quit;
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        internal static readonly List<(MonoBehaviour behaviour, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly List<(MonoBehaviour behaviour, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly Dictionary<GameObject, (Vector3, Quaternion)> seen = new Dictionary<GameObject, (Vector3, Quaternion)>();
        private static float fixedTime, seenTime;

        public static void Print(string line) => Console.WriteLine(line);

        // each text that changes while it is shown is printed
        internal static string TextChanged(Component field, string before, string after)
        {
            if (after != before && field.gameObject.activeInHierarchy) Print(field.gameObject.path + ": " + after);
            return after;
        }

        // takes a prefab out of the scene: it is only copied, never run
        public static void MakePrefab(GameObject root)
        {
            foreach (GameObject gameObject in root.Tree()) scene.Remove(gameObject);
        }

        private static List<T> Shown<T>() => scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        private static void Each(string method)
        {
            foreach (MonoBehaviour behaviour in Shown<MonoBehaviour>())
                if (behaviour.stage == 2 && behaviour.gameObject.activeInHierarchy) behaviour.Send(method);
        }

        public static void Frame(float deltaTime = 0.02f)
        {
            Input.NextFrame();
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            // Awake goes to every new behaviour in the scene, hidden or shown, while Unity waits
            // until its object is first active.
            foreach (MonoBehaviour behaviour in scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.stage == 0).ToList())
            {
                behaviour.stage = 1;
                behaviour.Send("Awake");
            }
            foreach (MonoBehaviour behaviour in Shown<MonoBehaviour>().Where(b => b.stage == 1))
                if (behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.stage = 2;
                    behaviour.Send("Start");
                }
            for (; fixedTime + Time.fixedDeltaTime <= Time.time; fixedTime += Time.fixedDeltaTime)
            {
                Each("FixedUpdate");
                Triggers();
            }
            Each("Update");
            foreach (var coroutine in coroutines.ToList())
                if (!coroutine.behaviour.gameObject.activeInHierarchy || !(coroutine.routine.Current is WaitUntil wait && !wait.predicate()) && !coroutine.routine.MoveNext())
                    coroutines.Remove(coroutine);
            foreach (var invoke in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (scene.Contains(invoke.behaviour.gameObject)) invoke.behaviour.Send(invoke.method);
            }
            foreach (Camera camera in Shown<Camera>())
                foreach (MonoBehaviour behaviour in camera.gameObject.components.OfType<MonoBehaviour>().Where(b => b.stage == 2))
                    behaviour.Send("OnRenderImage", new RenderTexture(camera.pixelWidth, camera.pixelHeight), null);
            DestroyPending();
            PrintMoved();
        }

        private static void DestroyPending()
        {
            foreach (GameObject gameObject in destroyed.Distinct().ToList())
                foreach (GameObject part in gameObject.Tree().Where(scene.Contains).ToList())
                {
                    scene.Remove(part);
                    seen.Remove(part);
                    part.transform.parent?.children.Remove(part.transform);
                    part.SendMessage("OnDestroy");
                    if (part == gameObject) Print("gone: " + part.path);
                }
            destroyed.Clear();
        }

        // in each fixed step, a Rigidbody2D's object coming inside a collider
        private static void Triggers()
        {
            // Only the collider's own object gets OnTriggerEnter2D, with that same collider as
            // argument. Unity also tells the body's object and passes each side the other's
            // collider, and it sends an exit message, which this stub never does.
            foreach (Collider2D collider in Shown<Collider2D>())
                foreach (Rigidbody2D body in Shown<Rigidbody2D>())
                    if ((body.position - (Vector2)collider.transform.position).sqrMagnitude > collider.radius * collider.radius)
                        collider.inside.Remove(body);
                    else if (collider.inside.Add(body))
                        collider.gameObject.SendMessage("OnTriggerEnter2D", collider);
        }

        // at most once a second, each shown object that moved or turned
        private static void PrintMoved()
        {
            if (Time.time < seenTime + 1f) return;
            seenTime = Time.time;
            foreach (GameObject gameObject in scene.Where(o => o.activeInHierarchy))
            {
                var now = (gameObject.transform.position, gameObject.transform.rotation);
                if (seen.TryGetValue(gameObject, out var before) && !before.Equals(now))
                    Print(gameObject.path + " at " + now.position + " angles " + now.rotation.eulerAngles);
                seen[gameObject] = now;
            }
        }

        // in real time with the keyboard, until the game quits or Ctrl+C closes it
        public static void Run()
        {
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; quit = true; };
            Stopwatch clock = Stopwatch.StartNew();
            while (!quit)
            {
                Thread.Sleep(10);
                Input.ReadTerminal();
                float deltaTime = (float)clock.Elapsed.TotalSeconds;
                clock.Restart();
                Frame(deltaTime);
            }
            Close();
        }

        // destroys every object, as Unity does when its window closes
        public static void Close()
        {
            destroyed.AddRange(scene.Where(o => o.transform.parent == null));
            DestroyPending();
            coroutines.Clear();
            invokes.Clear();
            Input.Clear();
            quit = false;
        }
    }
}
