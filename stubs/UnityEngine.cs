// Stand-in for the Unity engine, which no registry serves: a plain host that holds the scene's
// objects, calls the scripts' messages each frame and loads the scenes the host registers. It draws
// nothing; what a player would see or hear is printed as one console line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // == compares like Unity's: a destroyed object equals null
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        private static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) && Dead(b) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Instantiate(original, position, rotation, null);

        // Copies the original's hierarchy; references that lead inside it point at the copies.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = Host.Copy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        {
                            // Values other than Unity objects, arrays and dictionaries are shared
                            // by reference, so a plain class held in a field is the same instance
                            // in the original and the copy, whereas Unity's Instantiate gives the
                            // copy its own serialized instance.
                            f.SetValue(pair.Value, Host.Remap(f.GetValue(pair.Key), map));
                        }
                    }
                }
            }
            copy.transform.parent = parent;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (copy.activeInHierarchy && copy.inScene) { Host.Activate(copy); }
            return (T)map[original];
        }

        // Destroyed at the end of the frame, as in Unity.
        public static void Destroy(Object obj) => Host.destroying.Add((GameObject)obj);

        public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).kept = true;
    }
#pragma warning restore CS0660, CS0661

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => !Host.building && Host.roots.Contains(Root());

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.roots.Add(this);
        }

        internal GameObject Root() => transform.parent == null ? this : transform.parent.gameObject.Root();

        public void SetActive(bool value)
        {
            if (activeSelf == value) { return; }
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            activeSelf = value;
            if (parentActive && inScene)
            {
                if (value) { Host.Activate(this); } else { Host.Deactivate(this); }
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy && inScene) { Host.Wake(behaviour); }
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Host.All().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    // Positions follow the parent's; rotation and scale are not passed on to children.
    public class Transform : Component
    {
        private Vector3 localPosition;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 kept = position;
                if (parentTransform == null) { Host.roots.Remove(gameObject); } else { parentTransform.children.Remove(this); }
                parentTransform = value;
                if (value == null) { Host.roots.Add(gameObject); } else { value.children.Add(this); }
                position = kept;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// No enabled flag exists here, unlike Unity's Behaviour.enabled: every awoken behaviour on
        /// an active object gets Start, Update and LateUpdate.
        /// </summary>
        internal bool awoken, started;

        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));

        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => i.target == this && i.method == methodName);
    }

    // The host's side: the player loop and scene loading that the engine does.
    public static class Host
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> destroying = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static bool building;

        // Ends whatever world there was and loads the named scene in one frame.
        public static void Start(string scene)
        {
            foreach (GameObject root in roots.ToArray()) { MarkDestroyed(root); }
            roots.Clear();
            destroying.Clear();
            invokes.Clear();
            DG.Tweening.ShortcutExtensions.tweens.Clear();
            SceneManagement.SceneManager.LoadSceneAsync(scene, SceneManagement.LoadSceneMode.Single);
            Step();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Time.frameCount++;
                Time.time += Time.deltaTime;
                foreach (MonoBehaviour b in Running(false)) { b.started = true; Call(b, "Start"); }
                foreach (MonoBehaviour b in Running(true)) { Call(b, "Update"); }
                foreach (MonoBehaviour b in Running(true)) { Call(b, "LateUpdate"); }
                foreach (var due in invokes.Where(v => v.due <= Time.time + 0.0001f).ToList())
                {
                    // An earlier call may have cancelled this one.
                    if (invokes.Remove(due) && !due.target.destroyed) { Call(due.target, due.method); }
                }
                DG.Tweening.ShortcutExtensions.Update(Time.deltaTime);
                DestroyPending();
                SceneManagement.SceneManager.LoadPending();
            }
        }

        internal static IEnumerable<GameObject> All() => roots.ToList().SelectMany(Tree);

        private static IEnumerable<GameObject> Tree(GameObject go) => new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        private static List<MonoBehaviour> Running(bool started) => All().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awoken && b.started == started).ToList();

        private static void Call(MonoBehaviour b, string method)
        {
            for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(b, null); return; }
            }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            Call(b, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) { Wake(b); }
            foreach (Transform child in go.transform.children.ToList().Where(c => c.gameObject.activeSelf)) { Activate(child.gameObject); }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList()) { Call(b, "OnDisable"); }
            foreach (Transform child in go.transform.children.ToList().Where(c => c.gameObject.activeSelf)) { Deactivate(child.gameObject); }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            go.transform.children.ForEach(c => MarkDestroyed(c.gameObject));
        }

        internal static void DestroyPending()
        {
            while (destroying.Count > 0)
            {
                GameObject go = destroying[0];
                destroying.RemoveAt(0);
                if (go.destroyed) { continue; }
                // OnDisable runs, but OnDestroy is never called, unlike Unity, which sends
                // OnDestroy to the behaviours of a destroyed object.
                if (go.activeInHierarchy && go.inScene) { Deactivate(go); }
                go.transform.parent = null;
                roots.Remove(go);
                MarkDestroyed(go);
            }
        }

        // Builds a scene's objects, then wakes the active ones, as a loaded scene does.
        internal static void Build(Action builder)
        {
            var before = roots.ToList();
            building = true;
            builder();
            building = false;
            foreach (GameObject root in roots.Except(before).ToList().Where(r => r.activeSelf)) { Activate(root); }
        }

        // Takes a built object out of the scene: an asset that only its copies run.
        public static GameObject Prefab(GameObject go)
        {
            roots.Remove(go);
            return go;
        }

        internal static GameObject Copy(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            roots.Remove(copy);
            if (!source.activeSelf) { copy.SetActive(false); }
            copy.transform.position = source.transform.position;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var k = (Component)Activator.CreateInstance(c.GetType());
                k.gameObject = copy;
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = Copy(child.gameObject, map);
                childCopy.transform.parent = copy.transform;
                childCopy.transform.position = child.position - source.transform.position + copy.transform.position;
            }
            return copy;
        }

        internal static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object o) { return map.TryGetValue(o, out object c) ? c : o; }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) { copy.SetValue(Remap(array.GetValue(i), map), i); }
                return copy;
            }
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry e in dictionary) { copy[Remap(e.Key, map)] = Remap(e.Value, map); }
                return copy;
            }
            return value;
        }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    }

    public record struct Color(float r, float g, float b, float a);

    public class Material
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class MeshRenderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        private bool ownCopies;

        // The first read gives this renderer its own copies, so other objects keep their colours.
        public Material[] materials
        {
            get
            {
                if (!ownCopies) { sharedMaterials = Array.ConvertAll(sharedMaterials, m => new Material { color = m.color }); ownCopies = true; }
                return sharedMaterials;
            }
        }
    }

    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        /// <summary>
        /// velocity and useGravity are only stored: nothing moves the body, unlike Unity, whose
        /// physics step applies them.
        /// </summary>
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;

        // Mass 1: an impulse adds straight to the velocity.
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public class BoxCollider : Component
    {
        public bool enabled = true;
        public Vector3 size = Vector3.one;
    }

    public class Camera : Component
    {
        public float fieldOfView = 60f;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class Canvas : Component
    {
        // Nothing is drawn, so there is no layout to bring up to date.
        public static void ForceUpdateCanvases() { }
    }

    public struct RaycastHit
    {
        public BoxCollider collider;
        public float distance;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        /// <summary>
        /// Stored only: Raycast never reads it, and this BoxCollider has no trigger flag.
        /// </summary>
        public static bool queriesHitTriggers = true;

        // The nearest enabled box of an active object in the mask's layers that the ray meets.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (BoxCollider box in Host.All().Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0).Select(g => g.GetComponent<BoxCollider>()))
            {
                if (box == null || !box.enabled) { continue; }
                float near = 0f, far = hitInfo.collider == null ? maxDistance : hitInfo.distance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    // Boxes are tested axis-aligned from position and localScale, ignoring
                    // rotation, which Unity takes into account.
                    float half = box.size[i] * box.transform.localScale[i] / 2f, centre = box.transform.position[i];
                    if (Math.Abs(direction[i]) < 1e-6f)
                    {
                        if (Math.Abs(origin[i] - centre) > half) { far = -1f; }
                        continue;
                    }
                    float t1 = (centre - half - origin[i]) / direction[i], t2 = (centre + half - origin[i]) / direction[i];
                    // near starts at 0, so a ray that begins inside a box hits it at distance 0,
                    // whereas Unity's Raycast does not report colliders it starts in.
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far) { hitInfo = new RaycastHit { collider = box, distance = near }; }
            }
            return hitInfo.collider != null;
        }
    }

    public static class LayerMask
    {
        private static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// Only the built-in layer names are known; a layer name that a Unity project defines gives
        /// -1 here.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(builtIn, layerName);
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static float value => (float)random.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
        /// <summary>
        /// NextDouble stays below 1, so the maximum is never returned, unlike Unity's float Range,
        /// which can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 second, whereas Unity measures each frame's real duration.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static event Action quitting;

        public static void Quit()
        {
            // Prints and raises quitting but does not end the process; Program's loop stops on
            // that event.
            Console.WriteLine("Quit");
            quitting?.Invoke();
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        /// <summary>
        /// Only stored; nothing locks or hides a cursor.
        /// </summary>
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
}

namespace UnityEngine.UI
{
    // GameManager imports this namespace and uses none of it.
    public class Image : Component { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        // What the engine reads from the scene files: the host registers a builder under each name.
        public static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static string pending;

        // Loads at the end of the frame; objects kept by DontDestroyOnLoad stay.
        public static void LoadSceneAsync(string sceneName, LoadSceneMode mode) => pending = sceneName;

        internal static void LoadPending()
        {
            if (pending == null) { return; }
            string scene = pending;
            pending = null;
            Host.destroying.AddRange(Host.roots.Where(r => !r.kept));
            Host.DestroyPending();
            Console.WriteLine("Scene: " + scene);
            // A name with no builder makes the dictionary lookup throw KeyNotFoundException,
            // whereas Unity logs an error for a scene it cannot load.
            Host.Build(sceneBuilders[scene]);
        }
    }
}
