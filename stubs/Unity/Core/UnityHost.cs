// Stand-in for the Unity engine's player loop (UnityEngine): the host API the start program and tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class UnityHost
    {
        // Work posted by awaits waits in a queue that each frame drains.
        sealed class Context : SynchronizationContext
        {
            internal readonly Queue<(SendOrPostCallback, object)> queue = new();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue) queue.Enqueue((d, state));
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new();
            public double wakeAt;
            public int frame;
        }

        static readonly Context context = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        static readonly List<Routine> routines = new();
        static readonly Dictionary<string, Action> scenes = new();
        internal static readonly List<string> loadedScenes = new();
        internal static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> loads = new();
        internal static readonly List<Object> destroyQueue = new();
        internal static List<GameObject> deferred;
        static List<(Collider2D a, Collider2D b)> touching = new();
        static GameObject hovered;
        static bool clickAsked;

        public static string ResourcesRoot { get; set; }
        public static string PlayerPrefsPath { get; set; }
        public static event Action<float> Ticked;

        // Installs the single-thread synchronization context and runs the [RuntimeInitializeOnLoadMethod] methods.
        public static void Boot(params Assembly[] assemblies)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (var m in assemblies.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static
                | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
            {
                if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) Call(() => m.Invoke(null, null));
            }
        }

        public static void RegisterScene(string name, Action create) => scenes[name] = create;

        // Runs code that makes objects; they wake (Awake, OnEnable) once it has made them all, as a scene's do.
        public static void Create(Action create)
        {
            deferred = new();
            Call(create);
            var made = deferred;
            deferred = null;
            made.ForEach(g => g.Wake());
        }

        public static void PressKey(KeyCode key) => Input.pending.Add(key);
        public static void MoveMouse(Vector3 screenPoint) => Input.mousePosition = screenPoint;

        // The mouse goes down at the point in the next frame.
        public static void ClickMouse(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            clickAsked = true;
        }

        public static void Frame(float deltaTime)
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
            Time.frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.now += Time.deltaTime;
            (Input.down, Input.pending, Input.clicked, clickAsked) = (Input.pending, Input.down, clickAsked, false);
            foreach (var b in Behaviours().Where(b => b.live && !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in Behaviours().Where(b => b.live && b.started)) Send(b, "Update");
            foreach (var r in routines.ToList().Where(r => routines.Contains(r) && r.frame < Time.frameCount && Time.now >= r.wakeAt))
            {
                if (r.owner.destroyed || !Step(r)) routines.Remove(r);
            }
            Call(() => Ticked?.Invoke(Time.deltaTime));
            // Trigger and mouse messages come after Update and the coroutines here, whereas Unity
            // sends trigger messages in its physics step and OnMouse messages before Update.
            Triggers();
            Pointer();
            Drain();
            for (; destroyQueue.Count > 0; destroyQueue.RemoveAt(0)) DestroyNow(destroyQueue[0]);
            LoadScenes();
            Input.down.Clear();
            Input.clicked = false;
        }

        // OnApplicationQuit to every behaviour, then every object is disabled and destroyed.
        public static void Quit()
        {
            foreach (var b in Behaviours().Where(b => b.live)) Send(b, "OnApplicationQuit");
            foreach (var g in GameObject.all.Where(g => g.parentGo == null).ToList()) DestroyNow(g);
            Drain();
        }

        static List<MonoBehaviour> Behaviours() =>
            GameObject.all.ToList().SelectMany(g => g.comps.ToList()).OfType<MonoBehaviour>().ToList();

        static bool Call(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException t ? t.InnerException : e);
                return false;
            }
        }

        static void Drain()
        {
            for (int n = context.queue.Count; n > 0; n--)
            {
                (SendOrPostCallback d, object state) item;
                lock (context.queue) item = context.queue.Dequeue();
                Call(() => item.d(item.state));
            }
        }

        // Calls the method of that name declared by the most derived class having one (any access level); a
        // returned IEnumerator runs as a coroutine. False when there is none.
        internal static bool Send(Component c, string name, object arg = null)
        {
            var type = c.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
                }
                methods[(type, name)] = m;
            }
            Call(() =>
            {
                if (m?.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }) is IEnumerator e) StartRoutine((MonoBehaviour)c, e);
            });
            return m != null;
        }

        // To the enabled behaviours of an object.
        static void Message(GameObject g, string name, object arg = null)
        {
            foreach (var b in g.comps.OfType<MonoBehaviour>().ToList().Where(b => b.live)) Send(b, name, arg);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            if (Step(r)) routines.Add(r);
            return new Coroutine();
        }

        internal static void StopRoutines(Behaviour owner) => routines.RemoveAll(r => r.owner == owner);

        // Runs to the next yield: null waits a frame, WaitForSeconds its time, an IEnumerator runs nested.
        static bool Step(Routine r)
        {
            while (r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                bool more = false;
                if (!Call(() => more = top.MoveNext())) return false;
                if (!more)
                {
                    r.stack.Pop();
                }
                else if (top.Current is IEnumerator inner)
                {
                    r.stack.Push(inner);
                }
                else
                {
                    // Any other yielded value, such as an AsyncOperation or a Coroutine, only
                    // waits one frame here, unlike Unity, which waits until the operation is done
                    // or the coroutine has finished.
                    r.wakeAt = top.Current is WaitForSeconds w ? Time.now + w.seconds : 0;
                    r.frame = Time.frameCount;
                    return true;
                }
            }
            return false;
        }

        static List<Collider2D> Colliders() =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<Collider2D>().Where(c => c.enabled).ToList();

        // Overlapping pairs (one a trigger) get Enter once, Stay while they last and Exit when they part or one
        // side is disabled; each side gets the other's collider.
        static void Triggers()
        {
            var cols = Colliders();
            var now = new List<(Collider2D a, Collider2D b)>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var (a, b) = (cols[i], cols[j]);
                    // Any two overlapping colliders where one is a trigger make a pair here,
                    // whereas Unity also needs a Rigidbody2D on at least one of them.
                    if (a.go != b.go && (a.isTrigger || b.isTrigger) && a.Overlaps(b)) now.Add((a, b));
                }
            }
            var before = touching;
            touching = now;
            foreach (var p in before.Where(p => !now.Contains(p))) Pair(p, "OnTriggerExit2D");
            foreach (var p in now) Pair(p, before.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
        }

        static void Pair((Collider2D a, Collider2D b) p, string name)
        {
            Message(p.a.go, name, p.b);
            Message(p.b.go, name, p.a);
        }

        // The topmost collider (smallest z, then first made) under the mouse through Camera.main gets OnMouse*.
        static void Pointer()
        {
            var cam = Camera.main;
            Vector2 p = cam == null ? default : cam.ScreenToWorldPoint(Input.mousePosition);
            var top = cam == null ? null
                : Colliders().Where(c => c.OverlapPoint(p)).OrderBy(c => c.transform.position.z).FirstOrDefault()?.go;
            if (top != hovered)
            {
                if (hovered) Message(hovered, "OnMouseExit");
                hovered = top;
                if (top) Message(top, "OnMouseEnter");
            }
            if (top) Message(top, "OnMouseOver");
            // Only OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseDown are sent here, while
            // Unity also sends OnMouseUp, OnMouseUpAsButton and OnMouseDrag.
            if (top && Input.clicked) Message(top, "OnMouseDown");
        }

        static void DestroyNow(Object o)
        {
            // Destroying a Transform is skipped without a message here, whereas Unity logs an
            // error.
            if (o.destroyed || o is Transform) return;
            var list = (o as GameObject)?.Subtree() ?? new List<GameObject>();
            var comps = o is Component c ? new List<Component> { c } : list.SelectMany(x => x.comps).ToList();
            foreach (var b in comps.OfType<Behaviour>().Where(b => b.live)) b.Off(true);
            foreach (var x in comps.Where(x => x.awoken)) Send(x, "OnDestroy");
            (o as GameObject)?.parentGo?.children.Remove((GameObject)o);
            (o as Component)?.go.comps.Remove((Component)o);
            foreach (var x in list.Concat<Object>(comps).Append(o)) x.destroyed = true;
            GameObject.all.RemoveAll(list.Contains);
        }

        // A Single load destroys every root object not kept by DontDestroyOnLoad, then creates the scene's.
        static void LoadScenes()
        {
            var list = loads.ToList();
            loads.Clear();
            foreach (var (name, mode, op) in list)
            {
                if (mode == LoadSceneMode.Single)
                {
                    GameObject.all.Where(g => g.parentGo == null && !g.keep).ToList().ForEach(DestroyNow);
                    loadedScenes.Clear();
                }
                loadedScenes.Add(name);
                Create(scenes[name]);
                op.Done();
            }
        }

        internal static bool IsScene(string name) => scenes.ContainsKey(name);
    }
}
