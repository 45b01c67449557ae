// Stand-in for the Unity player loop. The host (the start in example/ and the tests) calls
// EngineHost.Frame to run one frame; it also registers the scenes and Resources the scripts load
// by name, makes prefabs, and presses keys. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Every object, pending Start, coroutine, Invoke and delayed Destroy is kept in static lists.
    /// Frame drains these lists in a fixed order: scene loads, Starts, Updates, coroutines,
    /// Invokes, animator ticks, queued GUI events, end-of-frame coroutines and then due destroys. A
    /// component added outside Build wakes at once. Inside Build, components wait until the
    /// outermost Build returns. Reset clears all of it between runs.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<KeyCode> keysPressed = new List<KeyCode>();
        static readonly List<Event> guiEvents = new List<Event>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int building;
        static readonly List<GameObject> built = new List<GameObject>();

        /// <summary>Where Debug writes; null keeps the log quiet.</summary>
        public static System.IO.TextWriter LogWriter = Console.Out;

        /// <summary>Exceptions thrown by scripts during lifecycle calls (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

        /// <summary>An asset object: it and its children get no lifecycle calls; its clones do.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        /// <summary>
        /// Builds objects as a scene file would: their fields are set before any Awake runs, then
        /// every active one wakes, in the order made.
        /// </summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building == 0)
            {
                List<GameObject> list = new List<GameObject>(built);
                built.Clear();
                foreach (GameObject go in list) Wake(go, false);
            }
        }

        public static void PressKey(KeyCode key) { keysPressed.Add(key); }

        public static void SendGUIEvent(Event e) { guiEvents.Add(e); }

        /// <summary>Destroys every object and forgets what the host registered; time goes back to 0.</summary>
        public static void Reset()
        {
            // Again for objects made by OnDisable/OnDestroy on the way (a lazy singleton's Instance).
            for (int pass = 0; pass < 4 && objects.Exists(g => !g.destroyed); pass++)
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.parentField == null) DestroyNow(go);
            objects.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            resources.Clear();
            scenes.Clear();
            keysDown.Clear();
            keysPressed.Clear();
            guiEvents.Clear();
            Exceptions.Clear();
            built.Clear();
            building = 0;
            Time.Reset();
            SceneManager.Reset();
            AssetBundle.Reset();
        }

        /// <summary>
        /// FixedUpdate and LateUpdate are never called, unlike in Unity's loop. OnGUI runs once for
        /// each event sent through SendGUIEvent, while Unity also calls it for layout and repaint
        /// every frame.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            keysDown.Clear();
            foreach (KeyCode k in keysPressed) keysDown.Add(k);
            keysPressed.Clear();

            SceneManager.ProcessLoads();
            RunStarts();
            foreach (Component c in Live())
                if (c.started) CallIfAny(c, "Update");
            ResumeCoroutines(false);
            RunInvokes();
            foreach (Animator a in FindAll<Animator>()) a.Tick();
            List<Event> events = new List<Event>(guiEvents);
            guiEvents.Clear();
            foreach (Event e in events)
            {
                Event.current = e;
                foreach (Component c in Live()) CallIfAny(c, "OnGUI");
            }
            Event.current = null;
            ResumeCoroutines(true);
            RunDestroys();
        }

        // --- lifecycle ---

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + ":" + name + ":" + parameters;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            MethodInfo result = null;
            for (Type t = type; t != null && t != typeof(object) && result == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethod) continue;
                    int n = m.GetParameters().Length;
                    if (parameters == -1 ? n <= 1 : n == parameters) { result = m; break; }
                }
            }
            methods[key] = result;
            return result;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Exceptions.Add(e.InnerException);
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static void CallIfAny(Component c, string name)
        {
            if (c.destroyed || !(c is Behaviour b) || !b.isActiveAndEnabled) return;
            MethodInfo m = FindMethod(c.GetType(), name, 0);
            if (m != null && m.DeclaringType != typeof(MonoBehaviour)) Call(c, m, null);
        }

        static void Send(Component c, string name)
        {
            MethodInfo m = FindMethod(c.GetType(), name, 0);
            if (m != null) Call(c, m, null);
        }

        static IEnumerable<Component> Live()
        {
            List<Component> list = new List<Component>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy && !go.IsAsset)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour) list.Add(c);
            return list;
        }

        internal static List<T> FindAll<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy && !go.IsAsset)
                    foreach (Component c in go.components)
                        if (!c.destroyed && c is T t) list.Add(t);
            return list;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.IsAsset || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.go.IsAsset) return;
            if (building > 0) { if (!built.Contains(c.go)) built.Add(c.go); return; }
            Awaken(c);
        }

        static bool Ready(Component c) { return !c.destroyed && !c.go.destroyed && c.go.activeInHierarchy && !c.go.IsAsset; }

        static void Awaken(Component c)
        {
            if (!Ready(c)) return;
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) pendingStart.Add(c);
                Send(c, "Awake");
            }
            if (Ready(c) && c is Behaviour b && b.m_Enabled && !c.enabledCalled)
            {
                c.enabledCalled = true;
                Send(c, "OnEnable");
            }
        }

        static void Disable(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Send(c, "OnDisable");
        }

        /// <summary>Wakes an object and its children that are active, as a loaded scene or a clone does.</summary>
        internal static void Wake(GameObject go, bool children)
        {
            if (go.destroyed || !go.activeInHierarchy || go.IsAsset) return;
            foreach (Component c in go.components.ToArray()) Awaken(c);
            if (children)
                foreach (Transform t in go.transform.children.ToArray()) Wake(t.gameObject, true);
        }

        internal static void Cloned(GameObject root)
        {
            if (building > 0) { AddBuilt(root); return; }
            Wake(root, true);
        }

        static void AddBuilt(GameObject go)
        {
            built.Add(go);
            foreach (Transform t in go.transform.children) AddBuilt(t.gameObject);
        }

        internal static void ActivationChanged(GameObject go)
        {
            if (go.IsAsset || building > 0) return;
            if (go.activeInHierarchy) Wake(go, true);
            else Sleep(go);
        }

        static void Sleep(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Disable(c);
            coroutines.RemoveAll(r => r.owner.go == go);
            foreach (Transform t in go.transform.children.ToArray()) Sleep(t.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || !b.awoken || !Ready(b)) return;
            if (b.m_Enabled) Awaken(b); else Disable(b);
        }

        internal static void DimensionsChanged(RectTransform rt)
        {
            if (rt.go.IsAsset || building > 0) return;
            foreach (Component c in rt.go.components.ToArray())
                if (c is MonoBehaviour && c.awoken) Send(c, "OnRectTransformDimensionsChange");
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in pendingStart.ToArray())
                {
                    if (c.destroyed) { pendingStart.Remove(c); continue; }
                    if (c is Behaviour b && b.isActiveAndEnabled && !c.go.IsAsset)
                    {
                        pendingStart.Remove(c);
                        c.started = true;
                        any = true;
                        Send(c, "Start");
                    }
                }
            }
        }

        // --- destroy ---

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> p in destroyQueue.ToArray())
            {
                if (p.Value <= Time.time + 1e-6f)
                {
                    destroyQueue.Remove(p);
                    DestroyNow(p.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.transform.parentField != null) go.transform.parentField.children.Remove(go.transform);
                go.transform.parentField = null;
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform destroys its whole GameObject here, whereas Unity refuses
                // and logs an error.
                if (c is Transform) { DestroyNow(c.go); return; }
                Disable(c);
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
                Forget(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Disable(c);
            foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                Forget(c);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Forget(Component c)
        {
            pendingStart.Remove(c);
            coroutines.RemoveAll(r => r.owner == c);
            invokes.RemoveAll(i => i.owner == c);
        }

        // --- Invoke ---

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Exists(i => i.owner == owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.due > Time.time + 1e-6f) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat > 0) i.due += i.repeat; else invokes.Remove(i);
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
                if (m != null) Call(i.owner, m, null);
                else Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        // --- coroutines ---

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Exceptions.Add(e);
                    Debug.LogException(e);
                    c.stack.Clear();
                    break;
                }
                if (!coroutines.Contains(c)) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is Coroutine other && other.done) continue;
                c.wait = y;
                c.frame = Time.frameCount;
                c.until = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!coroutines.Contains(c)) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { coroutines.Remove(c); continue; }
                // Any yield not matched below, WaitForFixedUpdate included, resumes on the next
                // frame's first pass, because no fixed step exists here. Unity resumes
                // WaitForFixedUpdate after FixedUpdate.
                object w = c.wait;
                bool go;
                if (w is WaitForEndOfFrame) go = endOfFrame;
                else if (endOfFrame) go = false;
                else if (w is WaitForSeconds) go = Time.time + 1e-6f >= c.until;
                else if (w is Coroutine other) go = other.done;
                else if (w is AsyncOperation op) go = op.isDone;
                else go = Time.frameCount > c.frame;
                if (go) Step(c);
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }
}
