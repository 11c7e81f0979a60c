// Stand-in for Unity's Camera, Collider2D and BoxCollider2D (UnityEngine), written for this game's calls.
using System;
using System.Linq;

namespace UnityEngine
{
    // An orthographic camera looking along +z over the whole screen.
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main => GameObject.all.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .SelectMany(g => g.comps).OfType<Camera>().FirstOrDefault(c => c.enabled);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3((position.x - c.x) / (2 * orthographicSize * aspect) + 0.5f,
                (position.y - c.y) / (2 * orthographicSize) + 0.5f, position.z - c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                c.y + (position.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + position.z);
        }
    }

    // Shapes are boxes in the x/y plane; a bare Collider2D is a point at its offset.
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public virtual Bounds bounds => new Bounds(Center, Vector3.zero);

        internal Vector3 Center => transform.position + Vector3.Scale(offset, transform.lossyScale);

        // The point itself when inside, else the nearest point of the shape.
        public Vector2 ClosestPoint(Vector2 position)
        {
            var b = bounds;
            return new Vector2(Math.Clamp(position.x, b.min.x, b.max.x), Math.Clamp(position.y, b.min.y, b.max.y));
        }

        public bool OverlapPoint(Vector2 point) => ClosestPoint(point) == point;

        internal bool Overlaps(Collider2D other)
        {
            Bounds a = bounds, b = other.bounds;
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(Center, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }
}
