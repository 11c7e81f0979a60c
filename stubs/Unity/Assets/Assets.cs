// Stand-in for Unity's asset types Texture, Texture2D, Sprite, AudioClip, TextAsset and Material (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    // A plain Object whose state is its fields, so Object.Instantiate copies it field by field.
    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // World size: the rect size divided by pixelsPerUnit, around the (centre) pivot.
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
    }

    public class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Material : Object
    {
        public Material(Material source)
        {
            color = source == null ? Color.white : source.color;
        }

        public Color color { get; set; }

        // The renderer this copy belongs to (Renderer.material gives each renderer its own).
        internal Renderer owner;
    }
}
