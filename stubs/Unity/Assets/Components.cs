// Stand-in for Unity's Renderer, SpriteRenderer, AudioSource, Animator, CanvasGroup and RectTransform (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material instance;

        public bool enabled { get; set; } = true;

        // As Unity: the first access gives this renderer its own copy, also after Instantiate copied the field.
        public Material material
        {
            get
            {
                if (instance == null || instance.owner != this)
                {
                    instance = new Material(instance) { owner = this };
                }
                return instance;
            }
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        // The sprite's size scaled by the transform's world scale, centred on the transform's position.
        public override Bounds bounds
        {
            get
            {
                Vector3 size = sprite == null ? Vector3.zero : sprite.bounds.size;
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z));
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;

        // Clips have no length here: a played clip counts as playing until Stop or the next Play.
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            isPlaying = true;
            Debug.Log("play " + clip.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Animator : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    // Anchors and pivot at the centre: rect is sizeDelta around the pivot and anchoredPosition is localPosition's x/y.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
