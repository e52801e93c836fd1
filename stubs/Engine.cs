// Stand-in for the Unity engine's player loop, scene loading and renderer, which the host drives.
// In place of drawing, the end of each frame prints what changed on screen. Not the real engine.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>The scenes in build order, each with the code that builds its objects.</summary>
        public static readonly List<(string name, Action build)> scenes = new();
        internal static readonly List<GameObject> objects = new();
        internal static bool building;
        internal static Scene active;
        static int? pendingScene;
        static int frame;
        static readonly List<Coroutine> coroutines = new();
        static readonly List<Object> toDestroy = new();
        static readonly List<string> changes = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        static FrameContext context;

        /// <summary>Forgets everything loaded and loads scene 0, as when the program starts.</summary>
        public static void Boot()
        {
            foreach (var root in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(root);
            coroutines.Clear();
            toDestroy.Clear();
            Resources.loaded.Clear();
            PlayerPrefs.Forget();
            Time.timeScale = 1f;
            Input.held.Clear();
            Input.heldBefore.Clear();
            Application.quitting = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            SynchronizationContext.SetSynchronizationContext(context = new FrameContext());
            pendingScene = 0;
            LoadPendingScene();
            Flush();
        }

        /// <summary>Builds an object that stays out of every scene, as a prefab asset does.</summary>
        public static GameObject Prefab(Func<GameObject> make)
        {
            bool wasBuilding = building;
            building = true;
            var prefab = make();
            building = wasBuilding;
            foreach (var o in Tree(prefab)) { o.inScene = false; objects.Remove(o); }
            return prefab;
        }

        /// <summary>The objects of the loaded scene, in the order they were made.</summary>
        public static IEnumerable<GameObject> Objects => objects;

        /// <summary>One frame: Start, Update, awaited tasks that are done, coroutines, then the end of the frame.</summary>
        public static void Frame()
        {
            frame++;
            foreach (var b in Behaviours().Where(b => !b.started).ToList())
                if (Running(b)) { b.started = true; Send(b, "Start"); }
            foreach (var b in Behaviours().Where(b => b.started).ToList())
                if (Running(b)) Send(b, "Update");
            context.RunPosted();
            foreach (var co in coroutines.ToList()) Resume(co, false);
            foreach (var co in coroutines.ToList()) Resume(co, true);
            foreach (var o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            LoadPendingScene();
            Input.heldBefore = new HashSet<KeyCode>(Input.held);
            Flush();
        }

        static IEnumerable<MonoBehaviour> Behaviours() => objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>());
        static bool Running(Behaviour b) => b.enabled && !b.destroyed && b.gameObject.activeInHierarchy;

        internal static void Load(int index)
        {
            if (index < 0 || index >= scenes.Count) throw new ArgumentException($"Scene with build index {index} couldn't be loaded.");
            pendingScene = index;
        }

        internal static void Load(string name) => Load(scenes.FindIndex(s => s.name == name) is int i && i >= 0 ? i
            : throw new ArgumentException($"Scene '{name}' couldn't be loaded."));

        static void LoadPendingScene()
        {
            if (pendingScene is not int index) return;
            pendingScene = null;
            foreach (var root in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(root);
            coroutines.Clear();
            active = new Scene { name = scenes[index].name, buildIndex = index };
            changes.Add("[cena] " + active.name);
            building = true;
            try { scenes[index].build(); }
            finally { building = false; }
            foreach (var root in objects.Where(o => o.transform.parent == null).ToList()) Wake(root);
        }

        internal static void Track(GameObject o)
        {
            o.inScene = true;
            objects.Add(o);
        }

        static IEnumerable<GameObject> Tree(GameObject o) =>
            new[] { o }.Concat(o.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        /// <summary>Awake, then OnEnable, for each script of an active object in the scene that has not woken.</summary>
        internal static void Wake(GameObject o)
        {
            if (building || !o.inScene || !o.activeInHierarchy) return;
            foreach (var b in o.components.OfType<Behaviour>().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.enabled) Send(b, "OnEnable");
            }
            foreach (var child in o.transform.children.ToList()) Wake(child.gameObject);
        }

        internal static void Send(Component c, string method, params object[] args)
        {
            var key = (c.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) Run(() => m.Invoke(c, m.GetParameters().Length == 0 ? null : args));
        }

        internal static void SendAll(GameObject o, string method, params object[] args)
        {
            foreach (var b in o.components.OfType<MonoBehaviour>().ToList()) Send(b, method, args);
        }

        /// <summary>An exception in a script is written to standard error and the frame goes on.</summary>
        public static void Run(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                Console.Error.WriteLine(e is TargetInvocationException { InnerException: { } inner } ? inner : e);
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Resume(Coroutine co, bool endOfFrame)
        {
            if (!coroutines.Contains(co)) return;
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); return; }
            object wait = co.routine.Current;
            if ((wait is WaitForEndOfFrame) != endOfFrame || (co.frame == frame && !endOfFrame)) return;
            if (wait is WaitForSeconds seconds && (seconds.left -= Time.deltaTime) > 0) return;
            if (wait is WaitUntil until && !until.predicate()) return;
            Step(co);
        }

        static void Step(Coroutine co)
        {
            co.frame = frame;
            bool more = false;
            Run(() => more = co.routine.MoveNext());
            if (!more) coroutines.Remove(co);
        }

        internal static void Destroy(Object obj)
        {
            if (obj is not null && !toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Component c)
            {
                // Only OnDestroy is sent here; Unity first sends OnDisable to an enabled behaviour
                // on an active object being destroyed.
                if (c is Behaviour { awoken: true }) Send(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            var go = (GameObject)obj;
            foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            foreach (var comp in go.components.ToList())
            {
                if (comp is Behaviour { awoken: true }) Send(comp, "OnDestroy");
                comp.destroyed = true;
            }
            go.transform.parent?.children.Remove(go.transform);
            objects.Remove(go);
            go.destroyed = true;
        }

        /// <summary>Copies the object, its children and their components; references inside the copy point into it.</summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var copy = Copy(original, map);
            copy.name = original.name + "(Clone)";
            // References are remapped only where a field holds one of the copied objects or
            // components itself; arrays and lists keep pointing at the original's members, whereas
            // Unity's Instantiate also remaps references inside serialized arrays and lists.
            foreach (var c in map.Values.OfType<Component>())
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is object v && map.TryGetValue(v, out var mapped)) f.SetValue(c, mapped);
            if (parent != null) copy.transform.SetParent(parent, false);
            Wake(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            var go = new GameObject(original.name) { tag = original.tag, activeSelfValue = original.activeSelfValue };
            map[original] = go;
            go.components.Clear();
            foreach (var c in original.components)
            {
                // MemberwiseClone copies every field, private and non-serialized ones included,
                // and shares any collection a field holds unless the type overrides Copy. Unity's
                // Instantiate copies only serialized fields.
                var copy = c.Copy();
                copy.gameObject = go;
                if (copy is Behaviour b) b.awoken = b.started = false;
                go.components.Add(copy);
                map[c] = copy;
            }
            go.transform = (Transform)map[original.transform];
            foreach (var child in original.transform.children)
            {
                var childCopy = Copy(child.gameObject, map);
                childCopy.transform.parentValue = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        /// <summary>Runs what an await continues with on the frame loop, once a frame after Update, as the engine does.</summary>
        sealed class FrameContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new();

            public override void Post(SendOrPostCallback callback, object state) => posted.Enqueue((callback, state));

            public void RunPosted()
            {
                for (int n = posted.Count; n > 0 && posted.TryDequeue(out var post); n--) Run(() => post.Item1(post.Item2));
            }
        }

        internal static void Print(string change) => changes.Add(change);

        internal static void Shown(GameObject o, bool shown)
        {
            if (o.inScene && !building) changes.Add((shown ? "[mostra] " : "[esconde] ") + o.name);
        }

        /// <summary>Prints the frame's changes, then each visible text and sprite that differs from the last one shown.</summary>
        static void Flush()
        {
            foreach (var o in objects.ToList())
                foreach (var c in o.components)
                {
                    bool visible = o.activeInHierarchy;
                    if (c is TMP_Text t && t.shown != (visible ? t.text : null))
                    {
                        t.shown = visible ? t.text : null;
                        if (visible) changes.Add($"[texto] {o.name}: {t.text}");
                    }
                    if (c is Image i && i.shown != (visible ? i.sprite : null))
                    {
                        i.shown = visible ? i.sprite : null;
                        if (visible) changes.Add($"[imagem] {o.name}: {i.sprite?.name}");
                    }
                }
            foreach (var change in changes) Console.WriteLine(change);
            changes.Clear();
        }
    }
}
