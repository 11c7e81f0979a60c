/*
 * Shows a preview sprite near a map point with pop-in and shrink-out tweens. MovePreview picks a
 * side of the point depending on where it sits vertically in the TripCamera view. ShowPreview sets
 * the sprite and scales it up while fading in, and HidePreview scales it down while fading out.
 * Each sequence is built once, kept alive and restarted, and the opposite sequence is completed
 * first.
 */
using DG.Tweening;
using UnityEngine;


namespace Peldavo
{
    public class PreviewShow : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private Camera tripCamera;
        private Sequence fadeOutSeq;
        private Sequence fadeInSeq;

        void Awake()
        {
            tripCamera = GameObject.Find("TripCamera").GetComponent<Camera>();
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            // The renderer stays hidden until the first ShowPreview.
            spriteRenderer.enabled = false;
        }

        // Update is called once per frame
        void Update()
        {
        }


        /// <summary>
        /// Offsets the preview from worldPos by its own world scale plus a margin, choosing the
        /// side from the point's viewport height: above 0.78 it goes below, between 0.65 and 0.78
        /// to the left, and otherwise above. For example, with lossyScale.y 1 at viewport y 0.9,
        /// the preview lands 1.2 units below the point.
        /// </summary>
        public void MovePreview(Vector3 worldPos)
        {
            // z is taken from the preview itself, so its depth never changes.
            var spriteWorldPos = new Vector3(worldPos.x, worldPos.y, transform.position.z);
            var distYAbove = 0.2f;
            var distXLeft = 0.8f;

            var viewpos = tripCamera.WorldToViewportPoint(spriteWorldPos);

            var movePos = Vector3.zero;
            if (viewpos.y > 0.78f)
            {
                movePos = new Vector3(spriteWorldPos.x, spriteWorldPos.y - transform.lossyScale.y - distYAbove,
                    spriteWorldPos.z);
            }
            else if (viewpos.y > 0.65f)
            {
                movePos = new Vector3(spriteWorldPos.x - transform.lossyScale.x - distXLeft, spriteWorldPos.y,
                    spriteWorldPos.z);
            }
            else
            {
                movePos = new Vector3(spriteWorldPos.x, spriteWorldPos.y + transform.lossyScale.y + distYAbove,
                    spriteWorldPos.z);
            }

            transform.position = movePos;
        }

        public void ShowPreview(Sprite sprite)
        {
            Debug.Log("show preview.. " + sprite.name);
            spriteRenderer.sprite = sprite;
            spriteRenderer.enabled = true;

            // Finishing a running fade-out first keeps both sequences from driving scale and alpha
            // at the same time.
            if (fadeOutSeq != null && fadeOutSeq.IsPlaying())
            {
                fadeOutSeq.Complete();
            }

            if (fadeInSeq == null)
            {
                // OnStart and OnRewind reset only the scale to 0. The fade runs from the
                // material's current alpha to 1, for example from 0 after a hide.
                fadeInSeq = DOTween.Sequence().SetAutoKill(false).OnStart(delegate()
                    {
                        spriteRenderer.transform.localScale = Vector3.zero;
                    })
                    .OnRewind(delegate()
                    {
                        spriteRenderer.transform.localScale = Vector3.zero;
                    })
                    .Append(spriteRenderer.transform.DOScale(1, 0.50f).SetEase(Ease.OutBack))
                    .Join(spriteRenderer.material.DOFade(1, 0.5f)).OnComplete(delegate() { });
            }
            else
            {
                // A call during a running fade-in only swaps the sprite and does not restart the
                // tween.
                if (!fadeInSeq.IsPlaying())
                    fadeInSeq.Restart();
            }
        }

        public void HidePreview()
        {
            // The renderer stays enabled after hiding, and the fade-out leaves it at scale 0 and
            // alpha 0 instead.
            spriteRenderer.enabled = true;

            if (fadeInSeq != null && fadeInSeq.IsPlaying())
            {
                fadeInSeq.Complete();
            }

            if (fadeOutSeq == null)
            {
                fadeOutSeq = DOTween.Sequence().SetAutoKill(false)
                    .OnStart(delegate
                    {
                        // The fade-out always starts from opaque white at scale 1, so it plays in
                        // full even if no fade-in finished.
                        spriteRenderer.material.color = new Color(1, 1, 1, 1);
                        spriteRenderer.transform.localScale = Vector3.one;
                    })
                    .OnRewind(delegate
                    {
                        spriteRenderer.material.color = new Color(1, 1, 1, 1);
                        spriteRenderer.transform.localScale = Vector3.one;
                    })
                    .Append(spriteRenderer.transform.DOScale(0, 0.5f).SetEase(Ease.OutExpo))
                    .Join(spriteRenderer.material.DOFade(0, 0.5f))
                    .OnComplete(delegate
                    {
                    });
            }
            else
            {
                if (!fadeOutSeq.IsPlaying())
                    fadeOutSeq.Restart();
            }
        }
    }
}
