// Stand-in for Unity's Component, Transform, Behaviour, MonoBehaviour and coroutine types (UnityEngine), written for this game's calls.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            go.SendMessage(methodName, value, options);

        // Awake once, then OnEnable for an enabled behaviour (its object is active).
        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                UnityHost.Send(this, "Awake");
            }
            if (this is Behaviour b && b.on && !b.live && !destroyed && go.activeInHierarchy)
            {
                b.live = true;
                UnityHost.Send(this, "OnEnable");
            }
        }
    }

    // No rotation is kept: every transform faces the default way. position = parent position + localPosition
    // scaled by the parent's world scale.
    public class Transform : Component
    {
        public Transform parent { get => go.parentGo?.transform; set => SetParent(value); }
        public Vector3 localPosition { get => go.lpos; set => go.lpos = value; }
        public Vector3 localScale { get => go.lscale; set => go.lscale = value; }
        public Vector3 lossyScale => parent == null ? go.lscale : Vector3.Scale(parent.lossyScale, go.lscale);

        public Vector3 position
        {
            get => parent == null ? go.lpos : parent.position + Vector3.Scale(parent.lossyScale, go.lpos);
            set => go.lpos = parent == null ? value : Div(value - parent.position, parent.lossyScale);
        }

        public Vector3 up => Vector3.up;
        public Vector3 forward => Vector3.forward;
        public int childCount => go.children.Count;

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the child list in this
        /// stub, whereas Unity throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => go.children[index].transform;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var pos = position;
            var scale = lossyScale;
            GameObject.Change(go, () =>
            {
                go.parentGo?.children.Remove(go);
                go.parentGo = p?.go;
                p?.go.children.Add(go);
            });
            if (worldPositionStays)
            {
                position = pos;
                go.lscale = p == null ? scale : Div(scale, p.lossyScale);
            }
        }

        static Vector3 Div(Vector3 a, Vector3 s) =>
            new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);
    }

    public class Behaviour : Component
    {
        internal bool on = true, live;

        // Toggling sends OnEnable / OnDisable while the object is active.
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (go == null || !awoken || !go.activeInHierarchy) return;
                if (value) Wake();
                else if (live) Off(false);
            }
        }

        // Disabling a behaviour keeps its coroutines; deactivating or destroying its object stops them.
        internal void Off(bool stopRoutines)
        {
            live = false;
            if (stopRoutines) UnityHost.StopRoutines(this);
            UnityHost.Send(this, "OnDisable");
        }

        public bool isActiveAndEnabled => live;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => UnityHost.StartRoutine(this, routine);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
