// Stand-in for the Unity player loop: the one world of objects, messages, coroutines, scenes, prefabs
// and the frame step that the console host (and the tests) drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        // ---- output ----------------------------------------------------------------------
        /// <summary>Every line printed by the game (Debug), the sounds and the stand-ins, in order.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>When set, printed lines also go to the console as they come.</summary>
        public static bool Echo;

        public static void Print(string line)
        {
            Log.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        /// <summary>Logs an exception thrown by game code inside a message, coroutine or event, as Unity does.</summary>
        internal static void Fail(Exception e)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            Print("[exception] " + e.GetType().Name + ": " + e.Message + " " + FirstFrame(e));
        }

        private static string FirstFrame(Exception e)
        {
            var trace = e.StackTrace ?? string.Empty;
            var line = trace.Split('\n').FirstOrDefault(l => l.Contains(".cs:")) ?? string.Empty;
            return line.Trim();
        }

        // ---- hooks for the other stand-ins ---------------------------------------------------
        /// <summary>Raised once a frame after coroutines with (scaled, unscaled) delta time.</summary>
        public static event Action<float, float> TweenTick;
        /// <summary>Raised when the world is reset (tests).</summary>
        public static event Action Resetting;

        private static List<Action> nextFrame = new List<Action>();
        /// <summary>Runs the action at the start of the next frame (network answers).</summary>
        public static void NextFrame(Action action) => nextFrame.Add(action);

        // ---- world ------------------------------------------------------------------------
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static int templateDepth;
        private static int building;
        private static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        private static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static List<Collider2D> colliders = new List<Collider2D>();
        private static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

        /// <summary>Awake order of scene components by type (lower first), like Unity's script execution order.</summary>
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();
        public static string ActiveScene { get; private set; } = string.Empty;
        public static IEnumerable<GameObject> Roots => roots.ToArray();

        internal static List<KeyValuePair<GameObject, bool>> Snapshot(GameObject go)
        {
            var list = new List<KeyValuePair<GameObject, bool>>();
            Walk(go, g => list.Add(new KeyValuePair<GameObject, bool>(g, g.activeInHierarchy)));
            return list;
        }

        internal static void Walk(GameObject go, Action<GameObject> action)
        {
            action(go);
            foreach (var child in go.rect.children.ToArray()) Walk(child.gameObject, action);
        }

        internal static void ApplyActivation(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (var pair in before)
            {
                var g = pair.Key;
                if (g.engineDestroyed || g.isTemplate) continue;
                bool now = g.activeInHierarchy;
                if (now == pair.Value) continue;
                foreach (var c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.engineDestroyed) continue;
                    if (now) Activate(mb);
                    else if (mb.engineEnabledSent)
                    {
                        mb.engineEnabledSent = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
        }

        private static void Activate(MonoBehaviour mb)
        {
            if (building > 0 && !mb.engineAwoken)
            {
                if (!pendingAwake.Contains(mb)) pendingAwake.Add(mb);
                return;
            }
            if (!mb.engineAwoken)
            {
                mb.engineAwoken = true;
                Send(mb, "Awake");
                if (mb.engineDestroyed || !mb.gameObject.activeInHierarchy) return;
            }
            if (mb.enabled && !mb.engineEnabledSent)
            {
                mb.engineEnabledSent = true;
                Send(mb, "OnEnable");
            }
            if (!mb.engineStarted && !mb.engineStartQueued)
            {
                mb.engineStartQueued = true;
                startQueue.Add(mb);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.attachedObject == null || mb.attachedObject.isTemplate || !mb.engineAwoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Activate(mb);
            else if (mb.engineEnabledSent)
            {
                mb.engineEnabledSent = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.attachedObject.isTemplate) return;
            Register(c);
            if (c is MonoBehaviour mb && c.attachedObject.activeInHierarchy) Activate(mb);
        }

        private static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider2D col) colliders.Add(col);
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.rect.root.gameObject.keepOnLoad = true;
        }

        // ---- finding ----------------------------------------------------------------------
        private static IEnumerable<GameObject> ActiveObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in roots.ToArray()) Collect(r, list);
            return list;
        }

        private static void Collect(GameObject go, List<GameObject> list)
        {
            if (go.engineDestroyed || !go.activeSelf) return;
            list.Add(go);
            foreach (var child in go.rect.children) Collect(child.gameObject, list);
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (var go in ActiveObjects())
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && !c.engineDestroyed) return c;
            return null;
        }

        /// <summary>
        /// Only an exact name matches here, and a '/' is not read as a hierarchy path, which
        /// Unity's GameObject.Find does.
        /// </summary>
        internal static GameObject FindByName(string name) => ActiveObjects().FirstOrDefault(g => g.name == name);
        /// <summary>
        /// A tag that no object carries, or that was never defined, gives an empty array here;
        /// Unity throws for a tag that is not defined in its tag manager.
        /// </summary>
        internal static GameObject[] FindWithTag(string tag) => ActiveObjects().Where(g => g.tag == tag).ToArray();

        /// <summary>All live objects of the world, active or not (host and tests).</summary>
        public static List<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in roots.ToArray()) Walk(r, g => { if (!g.engineDestroyed) list.Add(g); });
            return list;
        }

        // ---- messages ---------------------------------------------------------------------
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static MethodInfo FindMessage(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (methods.TryGetValue(key, out var found)) return found;
            MethodInfo m = null;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message on one behaviour if it has it (private ones included); exceptions are logged.</summary>
        public static object Send(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMessage(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (Exception e)
            {
                Fail(e);
                return null;
            }
        }

        /// <summary>Sends a message to every behaviour on an active object (e.g. OnApplicationPause).</summary>
        public static void SendToAll(string name, object arg)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.engineDestroyed && mb.gameObject.activeInHierarchy) Send(mb, name, arg);
        }

        // ---- Instantiate ------------------------------------------------------------------
        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Unity can also instantiate other Objects, such as a ScriptableObject; here anything
            // that is not a GameObject or a component throws.
            if (source == null) throw new ArgumentException("Only GameObjects and components can be instantiated here.");

            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var clone = CloneTree(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map);

            if (parent != null)
            {
                clone.rect.parentTransform = parent;
                parent.children.Add(clone.rect);
            }
            else roots.Add(clone);

            Walk(clone, g => { foreach (var c in g.components.ToArray()) Register(c); });
            var activated = new List<KeyValuePair<GameObject, bool>>();
            Walk(clone, g => activated.Add(new KeyValuePair<GameObject, bool>(g, false)));
            ApplyActivation(activated);
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            int depth = templateDepth;
            templateDepth = 0;
            var g = new GameObject(src.name, false);
            templateDepth = depth;
            g.tag = src.tag;
            g.layer = src.layer;
            g.activeFlag = src.activeFlag;
            g.rect.localPos = src.rect.localPos;
            g.rect.localScaleValue = src.rect.localScaleValue;
            g.rect.localEuler = src.rect.localEuler;
            g.rect.size = src.rect.size;
            map[src] = g;
            map[src.rect] = g.rect;
            foreach (var c in src.components)
            {
                if (c is Transform || c.engineDestroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.attachedObject = g;
                g.components.Add(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (var child in src.rect.children)
            {
                if (child.engineDestroyed) continue;
                var cg = CloneTree(child.gameObject, map, pairs);
                cg.rect.parentTransform = g.rect;
                g.rect.children.Add(cg.rect);
            }
            return g;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case Array array:
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                    return copy;
                case UnityEventBase ev:
                    return ev.CloneRemapped(x => Remap(x, map));
                // Everything else is handed to the clone as the same reference, including a
                // List<T> or a [Serializable] class, so the original and the clone share it.
                // Unity's Instantiate copies serialized lists and nested serializable objects
                // deeply.
                default:
                    return value;
            }
        }

        // ---- Destroy ----------------------------------------------------------------------
        internal static void QueueDestroy(Object obj, float t) => destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));

        /// <summary>Destroys at once (scene unload, reset).</summary>
        public static void DestroyNow(Object obj)
        {
            if (obj is null || obj.engineDestroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Walk(go, all.Add);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.engineEnabledSent) { mb.engineEnabledSent = false; Send(mb, "OnDisable"); }
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.engineAwoken) Send(mb, "OnDestroy");
                        c.engineDestroyed = true;
                    }
                    g.engineDestroyed = true;
                }
                if (go.rect.parentTransform != null) go.rect.parentTransform.children.Remove(go.rect);
                else roots.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.engineEnabledSent) { mb.engineEnabledSent = false; Send(mb, "OnDisable"); }
                    if (mb.engineAwoken) Send(mb, "OnDestroy");
                }
                c.engineDestroyed = true;
                c.attachedObject.components.Remove(c);
            }
            else if (!(obj is Component)) obj.engineDestroyed = true;
        }

        // ---- coroutines ---------------------------------------------------------------------
        internal sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator root;
            public float wakeTime;
            public int lastFrame;
            public bool done;
        }

        private static List<Routine> routines = new List<Routine>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.engineDestroyed || !owner.gameObject.activeInHierarchy)
            {
                Print("[log] Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, root = routine };
            routines.Add(r);
            Advance(r);
            // The returned handle is not tied to the routine. Another coroutine that yields it
            // resumes on the next frame, while a Unity Coroutine makes the yielder wait until that
            // routine ends.
            return new Coroutine();
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var r in routines)
                if (r.owner == owner && r.root == routine)
                    r.done = true;
        }

        private static void Advance(Routine r)
        {
            r.lastFrame = Time.frameCount;
            r.wakeTime = 0;
            bool moved;
            try
            {
                moved = r.root.MoveNext();
            }
            catch (Exception e)
            {
                Fail(e);
                r.done = true;
                return;
            }
            // Only WaitForSeconds delays a routine. Any other yielded value, such as null or a
            // nested IEnumerator, resumes it on the next frame, whereas Unity runs a yielded
            // IEnumerator as a nested coroutine and waits for it to finish.
            if (!moved) r.done = true;
            else if (r.root.Current is WaitForSeconds wait) r.wakeTime = Time.time + wait.seconds;
        }

        private static void RunCoroutines()
        {
            foreach (var r in routines.ToArray())
            {
                if (r.done) continue;
                if (r.owner.engineDestroyed || !r.owner.gameObject.activeInHierarchy) { r.done = true; continue; }
                if (r.lastFrame == Time.frameCount) continue;
                if (Time.time < r.wakeTime) continue;
                Advance(r);
            }
            routines.RemoveAll(r => r.done);
        }

        // ---- scenes and prefabs ------------------------------------------------------------
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;
        public static void RegisterPrefab(string path, Func<GameObject> builder) => prefabBuilders[path] = builder;

        /// <summary>The template for a prefab path: the registered one, or a blank effect object.</summary>
        internal static GameObject Template(string path)
        {
            if (templates.TryGetValue(path, out var t)) return t;
            if (!prefabBuilders.TryGetValue(path, out var builder))
                builder = () => new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            templateDepth++;
            try { t = builder(); }
            finally { templateDepth--; }
            templates[path] = t;
            return t;
        }

        /// <summary>Unloads every object not kept by DontDestroyOnLoad and builds the scene, then wakes it.</summary>
        public static void LoadScene(string name)
        {
            // Unloading the old objects and building the new scene both happen within this call,
            // while a scene load in Unity completes only on the next frame.
            if (!scenes.TryGetValue(name, out var builder)) throw new ArgumentException("Scene '" + name + "' is not registered.");
            foreach (var r in roots.ToArray()) if (!r.keepOnLoad) DestroyNow(r);
            ActiveScene = name;
            building++;
            try { builder(); }
            finally { building--; }
            // ExecutionOrder only sorts this first wake-up, and through it the order of Start.
            // Update later runs in the order behaviours were registered, while Unity's execution
            // order also governs Update.
            var pending = pendingAwake
                .Select((mb, i) => new { mb, i })
                .OrderBy(x => ExecutionOrder.TryGetValue(x.mb.GetType(), out var order) ? order : 0)
                .ThenBy(x => x.i)
                .Select(x => x.mb)
                .ToList();
            pendingAwake.Clear();
            foreach (var mb in pending)
                if (!mb.engineDestroyed && mb.gameObject.activeInHierarchy) Activate(mb);
        }

        // ---- the frame ----------------------------------------------------------------------
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;

            var actions = nextFrame;
            nextFrame = new List<Action>();
            foreach (var a in actions)
            {
                try { a(); }
                catch (Exception e) { Fail(e); }
            }

            foreach (var op in loads.ToArray())
            {
                if (op.progressValue < 0.9f) op.progressValue = Math.Min(0.9f, op.progressValue + dt * 0.6f);
                else if (op.allowSceneActivation)
                {
                    loads.Remove(op);
                    LoadScene(op.sceneName);
                    op.progressValue = 1f;
                }
            }

            foreach (var mb in startQueue.ToArray())
            {
                if (mb.engineDestroyed) { startQueue.Remove(mb); continue; }
                if (!mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                startQueue.Remove(mb);
                mb.engineStartQueued = false;
                mb.engineStarted = true;
                if (Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
            }

            behaviours.RemoveAll(b => b.engineDestroyed);
            // Only Update is sent each frame; unlike Unity, LateUpdate and FixedUpdate are never
            // sent.
            foreach (var mb in behaviours.ToArray())
                if (mb.engineStarted && !mb.engineDestroyed && mb.enabled && mb.gameObject.activeInHierarchy && FindMessage(mb.GetType(), "Update") != null)
                    Send(mb, "Update");

            RunCoroutines();
            try { TweenTick?.Invoke(Time.deltaTime, dt); }
            catch (Exception e) { Fail(e); }
            // Triggers are checked once a frame, after Update, coroutines and tweens, between
            // circles given by Center and radius, with no Rigidbody2D or isTrigger check. Unity
            // tests contacts in its physics step before Update, using the colliders' real shapes,
            // and needs a Rigidbody2D on one side.
            RunTriggers();

            foreach (var pair in destroyQueue.ToArray())
            {
                if (pair.Value > Time.time) continue;
                destroyQueue.Remove(pair);
                DestroyNow(pair.Key);
            }
            Input.EndFrame();
        }

        // ---- 2D triggers --------------------------------------------------------------------
        private static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        private static void RunTriggers()
        {
            colliders.RemoveAll(c => c.engineDestroyed);
            var live = colliders.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
            var centers = live.Select(c => c.Center).ToArray();
            var now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = i + 1; j < live.Length; j++)
                {
                    if (live[i].gameObject == live[j].gameObject) continue;
                    float reach = live[i].radius + live[j].radius;
                    if ((centers[i] - centers[j]).sqrMagnitude > reach * reach) continue;
                    var key = new KeyValuePair<Collider2D, Collider2D>(live[i], live[j]);
                    now.Add(key);
                    if (touching.Contains(key)) continue;
                    // Only the enter message is sent. A pair that stops touching is just left out
                    // of touching, with no OnTriggerExit2D, and OnTriggerStay2D is never sent,
                    // though Unity sends both.
                    live[i].gameObject.SendMessage("OnTriggerEnter2D", live[j]);
                    live[j].gameObject.SendMessage("OnTriggerEnter2D", live[i]);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        internal static Collider2D OverlapPoint(Vector2 point)
        {
            colliders.RemoveAll(c => c.engineDestroyed);
            return colliders.FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && (c.Center - point).sqrMagnitude <= c.radius * c.radius);
        }

        // ---- reset (tests) ------------------------------------------------------------------
        /// <summary>Destroys the whole world and clears every queue, the clock, the input and the log.</summary>
        public static void Reset()
        {
            foreach (var r in roots.ToArray()) DestroyNow(r);
            roots.Clear();
            behaviours = new List<MonoBehaviour>();
            colliders = new List<Collider2D>();
            pendingAwake.Clear();
            startQueue.Clear();
            destroyQueue.Clear();
            routines = new List<Routine>();
            nextFrame = new List<Action>();
            loads.Clear();
            touching.Clear();
            templates.Clear();
            building = 0;
            templateDepth = 0;
            ActiveScene = string.Empty;
            Time.Reset();
            Input.EndFrame();
            Resources.ClearCache();
            Resetting?.Invoke();
            Log.Clear();
        }
    }
}
