// Stand-in for Unity's Object and GameObject (UnityEngine), written for this game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id;
        string objName;
        internal bool destroyed;

        // A component's name is its object's name.
        public string name
        {
            get => this is Component c ? c.go?.objName : objName;
            set
            {
                if (this is Component c) c.go.objName = value;
                else objName = value;
            }
        }

        /// <summary>
        /// IDs are handed out on the first call, counting up from 1, so their order follows the
        /// calls rather than creation; in Unity each object has its ID from the moment it is
        /// created.
        /// </summary>
        public int GetInstanceID() => id == 0 ? id = ++nextId : id;

        public override string ToString() => destroyed ? "null" : $"{name} ({GetType().FullName})";
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => GetInstanceID();
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        // As Unity: a destroyed object equals null and is false.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || IsNull(a) && IsNull(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj) UnityHost.destroyQueue.Add(obj);
        }

        // Only root objects are kept across scene loads, as in Unity.
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go != null) go.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);
        public static Object Instantiate(Object original) => Instantiate(original, null, false);

        // Copies the object, its children and components; references inside the copy point to the copies. Copied
        // fields: public or [SerializeField] ones of the game's classes, all of the engine's (stand-in) classes.
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?.go;
            var root = src == null ? null : GameObject.CloneTree(src, map);
            if (root == null) map[original] = RuntimeHelpers.GetUninitializedObject(original.GetType());
            foreach (var pair in map.ToList().Where(p => !(p.Key is GameObject))) CopyFields(pair.Key, pair.Value, map);
            var copy = (Object)map[original];
            (root ?? copy).name = original.name + "(Clone)";
            if (root == null) return copy;
            if (parent != null) (root.parentGo = parent.go).children.Add(root);
            if (parent == null || worldPositionStays) root.transform.position = src.transform.position;
            root.Subtree().ForEach(g => g.Wake());
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            var engine = typeof(Object).Assembly;
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A public field is copied here whatever its type, including readonly and
                    // delegate fields, whereas Unity's Instantiate keeps only fields of types its
                    // serializer handles and leaves the rest as the clone's constructor set them.
                    if (t.Assembly == engine || !(src is Object) || f.IsDefined(typeof(SerializeField))
                        || f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        // Objects of the copied hierarchy map to the copies; arrays and [Serializable] values are copied deeply;
        // delegates are not copied (Unity does not serialize them); anything else is shared.
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Type || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (map.TryGetValue(v, out var mapped)) return mapped;
            if (v is Object) return v;
            if (v is Delegate) return null;
            var t = v.GetType();
            if (v is Array a && a.Rank == 1)
            {
                var c = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = c;
                for (int i = 0; i < a.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map), i);
                return c;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return v;
            var o = RuntimeHelpers.GetUninitializedObject(t);
            // Two fields that point at one [Serializable] object keep sharing a single copy here,
            // whereas Unity's serializer gives each field its own copy; a null field of such a
            // type also stays null here, where Unity fills it with a new instance.
            if (!t.IsValueType) map[v] = o;
            CopyFields(v, o, map);
            return o;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new();
        internal readonly List<Component> comps = new();
        internal readonly List<GameObject> children = new();
        internal GameObject parentGo;
        internal Vector3 lpos, lscale = Vector3.one;
        internal bool keep, self = true;
        Transform tr;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = new Transform { go = this };
            comps.Add(tr);
            all.Add(this);
            UnityHost.deferred?.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        /// <summary>
        /// Any string is accepted as a tag in this stub, and FindGameObjectsWithTag gives an empty
        /// array for an unknown one, whereas Unity throws a UnityException for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && !destroyed && (parentGo == null || parentGo.activeInHierarchy);

        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (self != value) Change(this, () => self = value);
        }

        // Runs a hierarchy change, then wakes the objects it activated and disables those it deactivated.
        internal static void Change(GameObject root, Action change)
        {
            var list = root.Subtree();
            var was = list.Select(g => g.activeInHierarchy).ToList();
            change();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].activeInHierarchy != was[i]) list[i].Toggle(was[i]);
            }
        }

        internal List<GameObject> Subtree()
        {
            var list = new List<GameObject> { this };
            for (int i = 0; i < list.Count; i++) list.AddRange(list[i].children);
            return list;
        }

        internal void Toggle(bool off)
        {
            if (!off) Wake();
            else foreach (var b in comps.OfType<Behaviour>().ToList().Where(b => b.live)) b.Off(true);
        }

        // Awake/OnEnable of an active object's components; while a scene is being made, once all of it exists.
        internal void Wake()
        {
            if (UnityHost.deferred?.Contains(this) == false) UnityHost.deferred.Add(this);
            if (UnityHost.deferred != null) return;
            foreach (var c in comps.ToList().Where(c => activeInHierarchy && !c.destroyed)) c.Wake();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var required = componentType.GetCustomAttributes<RequireComponent>(true).SelectMany(r => r.types);
            foreach (var t in required.Where(t => GetComponent(t) == null)) AddComponent(t);
            return Add(componentType, true);
        }

        // A Transform type (RectTransform) replaces the object's transform, as in Unity.
        internal Component Add(Type type, bool wake)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(tr)) return tr;
                tr.destroyed = true;
                tr = (Transform)Activator.CreateInstance(type, true);
                tr.go = this;
                comps[0] = tr;
                return tr;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (wake && activeInHierarchy) Wake();
            return c;
        }

        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, self = src.self, lpos = src.lpos, lscale = src.lscale };
            map[src] = go;
            foreach (var c in src.comps)
            {
                var n = go.Add(c.GetType(), false);
                if (n is Behaviour b) b.on = ((Behaviour)c).on;
                map[c] = n;
            }
            foreach (var child in src.children)
            {
                var k = CloneTree(child, map);
                k.parentGo = go;
                go.children.Add(k);
            }
            return go;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        // Depth first, this object first; inactive objects only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => !includeInactive && !activeInHierarchy ? new T[0]
            : comps.OfType<T>().Concat(children.SelectMany(k => k.GetComponentsInChildren<T>(includeInactive))).ToArray();

        public T GetComponentInParent<T>() =>
            comps.OfType<T>().Any() ? comps.OfType<T>().First() : parentGo == null ? default : parentGo.GetComponentInParent<T>();
        /// <summary>
        /// The name is compared whole here, so a path such as "Parent/Child" finds nothing, whereas
        /// Unity's GameObject.Find treats '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        // Calls the method (any access level) on every component of this active object that has it.
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in comps.ToList().Where(c => activeInHierarchy)) received |= UnityHost.Send(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }
}
