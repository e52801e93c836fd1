// Stand-in for the Unity engine (UnityEngine namespace): only the members that src/ calls, written
// from Unity's documented behaviour so the game's scripts run unchanged. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Num = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        static Object Live(Object o) => o is null || o.destroyed ? null : o;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static GameObject Instantiate(GameObject original) => Engine.Clone(original, null);
        public static GameObject Instantiate(GameObject original, Transform parent) => Engine.Clone(original, parent);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = "" };
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool activeSelfValue = true, inScene;
        public Transform transform { get; internal set; }
        public string tag = "Untagged";

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            // Of the types passed, only RectTransform has an effect, choosing the kind of
            // transform; Unity's constructor also adds a component of each other type.
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.Track(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Deactivating sends no OnDisable, and reactivating sends OnEnable only to behaviours that
        /// never woke. Unity sends OnDisable and OnEnable to the enabled behaviours each time.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.Shown(this, value);
            if (value) Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Engine.Wake(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>This object is always searched; inactive children are skipped.</summary>
        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children.Where(c => c.gameObject.activeSelf))
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public bool CompareTag(string t) => tag == t;

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string t) =>
            Engine.objects.FirstOrDefault(o => o.tag == t && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken, started;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs at once up to the first yield, then resumes as the yielded value says.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(this, routine);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
    }

    public class YieldInstruction { }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float left;
        public WaitForSeconds(float seconds) { left = seconds; }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public class Transform : Component
    {
        internal Transform parentValue;
        internal List<Transform> children = new();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent => parentValue;

        internal override Component Copy()
        {
            var copy = (Transform)base.Copy();
            copy.children = new();
            copy.parentValue = null;
            return copy;
        }

        public Vector3 position
        {
            // A parent's scale is ignored when positions are composed, unlike Unity, where a
            // parent's scale also scales its children's offsets.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        public void SetLocalPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            localPosition = position;
            localRotation = rotation;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect;
        public Vector2 anchoredPosition;
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float yMin => y;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        internal Num.Vector3 N => new(x, y, z);
        internal static Vector3 From(Num.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.N + b.N);
        public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.N - b.N);
        public static Vector3 operator *(Vector3 a, float d) => From(a.N * d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a.N - b.N).LengthSquared() < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => N.GetHashCode();
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => From(Num.Vector3.Lerp(a.N, b.N, Mathf.Clamp(t, 0f, 1f)));
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        internal Num.Quaternion N => new(x, y, z, w);
        static Quaternion From(Num.Quaternion q) => new Quaternion { x = q.X, y = q.Y, z = q.Z, w = q.W };
        public static Quaternion identity => From(Num.Quaternion.Identity);

        /// <summary>Rotates z degrees around z, then x around x, then y around y.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            From(Num.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        public static Quaternion Inverse(Quaternion q) => From(Num.Quaternion.Inverse(q.N));
        public static Quaternion operator *(Quaternion a, Quaternion b) => From(a.N * b.N);
        public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.From(Num.Vector3.Transform(v.N, q.N));

        public Vector3 eulerAngles
        {
            get
            {
                float pitch = MathF.Asin(Math.Clamp(-2 * (y * z - w * x), -1f, 1f));
                float yaw = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                float roll = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                static float Deg(float r) => ((r * Mathf.Rad2Deg) % 360 + 360) % 360;
                return new Vector3(Deg(pitch), Deg(yaw), Deg(roll));
            }
        }

        public override string ToString() => FormattableString.Invariant($"({x:F5}, {y:F5}, {z:F5}, {w:F5})");
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f, Rad2Deg = 180f / MathF.PI;
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
    }

    public static class Random
    {
        static readonly System.Random rng = new();
        /// <summary>The maximum is excluded, unless it equals the minimum.</summary>
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        /// <summary>
        /// NextDouble stays below 1, so the maximum is never returned, while Unity's float Range
        /// can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Time
    {
        /// <summary>Every frame lasts the same time, scaled by timeScale.</summary>
        public const float frameSeconds = 0.1f;
        public static float timeScale = 1f;
        /// <summary>
        /// deltaTime is fixed at 0.1 times timeScale here, unlike Unity, where it is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => frameSeconds * timeScale;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Application
    {
        public static bool quitting;

        /// <summary>The PERSISTENT_DATA_PATH setting, else a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ??
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() => quitting = true;
    }

    /// <summary>Kept in prefs.json under persistentDataPath; written by Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string File => Path.Combine(Application.persistentDataPath, "prefs.json");
        static Dictionary<string, int> Values => values ??= System.IO.File.Exists(File)
            ? JsonSerializer.Deserialize<Dictionary<string, int>>(System.IO.File.ReadAllText(File)) : new();

        internal static void Forget() => values = null;
        public static int GetInt(string key) => Values.TryGetValue(key, out int v) ? v : 0;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void DeleteKey(string key) => Values.Remove(key);
        /// <summary>
        /// Values reach the file only when Save is called; Unity also writes them when the
        /// application quits, while Application.Quit here only sets a flag.
        /// </summary>
        public static void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values));
    }

    /// <summary>Public fields only, as Unity's serializer does.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Public properties with setters are serialized too, unlike Unity's JsonUtility, which
        /// writes fields only.
        /// </summary>
        internal static readonly JsonSerializerOptions options = new() { IncludeFields = true, IgnoreReadOnlyProperties = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    /// <summary>
    /// Assets are the JSON files under Resources/ beside the program; a field that refers to another
    /// asset holds its path. Each asset is loaded once and shared.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> loaded = new();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue(path, out var asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            asset = (Object)Activator.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            loaded[path] = asset;
            var json = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            foreach (var field in type.GetFields())
                if (json[field.Name] is JsonNode node)
                    field.SetValue(asset, Value(node, field.FieldType));
            return asset;
        }

        static object Value(JsonNode node, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) return Load((string)node, type);
            var element = type.GetElementType();
            if (element == null || !typeof(Object).IsAssignableFrom(element)) return node.Deserialize(type, JsonUtility.options);
            var items = node.AsArray();
            var array = Array.CreateInstance(element, items.Count);
            for (int i = 0; i < items.Count; i++) array.SetValue(Value(items[i], element), i);
            return array;
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl
    }

    /// <summary>Fed by the host: the keys held this frame and the mouse movement.</summary>
    public static class Input
    {
        public static HashSet<KeyCode> held = new();
        internal static HashSet<KeyCode> heldBefore = new();
        public static float mouseX, mouseY;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
        public static bool anyKeyDown => held.Any(k => !heldBefore.Contains(k));

        public static float GetAxisRaw(string axis) => axis switch
        {
            "Horizontal" => Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow),
            "Vertical" => Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow),
            "Mouse X" => mouseX,
            "Mouse Y" => mouseY,
            _ => throw new ArgumentException("Input Axis " + axis + " is not setup.")
        };

        static float Axis(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1 : 0;
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        Dictionary<string, bool> bools = new();

        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => Engine.Print($"[anim] {this.name}: {name}");

        public void SetBool(string name, bool value)
        {
            if (GetBool(name) != value) Engine.Print($"[anim] {this.name}: {name} = {value}");
            bools[name] = value;
        }

        internal override Component Copy()
        {
            var copy = (Animator)base.Copy();
            copy.bools = new();
            return copy;
        }
    }

    public class AudioSource : Behaviour
    {
        void OnEnable() => Engine.Print($"[som] {name}: tocando");
        void OnDisable() => Engine.Print($"[som] {name}: pausado");
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    /// <summary>An axis-aligned box around the object's position.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal bool Contains(Vector3 p)
        {
            Vector3 d = p - transform.position;
            return Math.Abs(d.x) <= size.x / 2 && Math.Abs(d.y) <= size.y / 2 && Math.Abs(d.z) <= size.z / 2;
        }
    }

    public class CharacterController : Collider
    {
        HashSet<BoxCollider> inside = new();

        internal override Component Copy()
        {
            var copy = (CharacterController)base.Copy();
            copy.inside = new();
            return copy;
        }

        /// <summary>Moves without obstacles; a trigger box entered sends OnTriggerEnter to both objects.</summary>
        public void Move(Vector3 motion)
        {
            transform.position = transform.position + motion;
            foreach (var box in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider>()).ToList())
            {
                // Leaving a box only removes it from the set, and no OnTriggerExit is sent, unlike
                // Unity.
                if (!box.isTrigger || !box.Contains(transform.position)) { inside.Remove(box); continue; }
                if (!inside.Add(box)) continue;
                Engine.SendAll(gameObject, "OnTriggerEnter", box);
                Engine.SendAll(box.gameObject, "OnTriggerEnter", this);
            }
        }
    }

    public class Sprite : Object { }
    public class Texture2D : Object { }
    public class Animation : Behaviour { }
    public class SkinnedMeshRenderer : Component { }
}
