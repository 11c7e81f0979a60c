/*
 * Map nodes that appear with a tween when the collider named CarSight enters them and disappear
 * when it leaves. ShowNode and HideNode each build a reusable DOTween sequence on first use and
 * restart it later. Each completes the opposite sequence first, so only one animation drives the
 * sprite at a time. Visibility is kept in material alpha, and clickability in the node's z
 * position through SetClickAble. isInSight is set by the trigger callbacks and lets HideNode
 * refuse to hide a node that CarSight still covers.
 */
using DG.Tweening;
using UnityEngine;


namespace Peldavo
{
    public class INodeController : IInteractController
    {
        public string area;
        public string nodeid;

        /// <summary>
        /// RoadNodeController shows these nodes when the car enters this node and hides them when
        /// it leaves.
        /// </summary>
        public GameObject[] connectedNodeList;
        /// <summary>
        /// Both sequences are created once, kept alive with SetAutoKill(false), and replayed with
        /// Restart.
        /// </summary>
        protected Sequence inSightSequence;
        protected Sequence outSightSequence;

        protected void Awake()
        {
            base.Awake();
            // Nodes begin hidden and unclickable until a CarSight trigger reveals them.
            isInSight = false;
            isInteractive = false;
        }

        void Start()
        {
        }

        protected bool isTweenPlaying()
        {
            return isShowNodePlaying() || isHideNodePlaying();
        }

        protected bool isShowNodePlaying()
        {
            if (inSightSequence == null)
                return false;

            return inSightSequence.IsPlaying();
        }

        protected bool isHideNodePlaying()
        {
            if (outSightSequence == null)
                return false;
            return outSightSequence.IsPlaying();
        }

        /// <summary>
        /// Snaps the material alpha to 0 or 1, the same value the fade tweens animate.
        /// </summary>
        public void SetVisible(bool visible)
        {
            var color = spriteRenderer.material.color;
            if (visible)
                color.a = 1;
            else
                color.a = 0;
            spriteRenderer.material.color = color;
        }

        protected void OnTriggerEnter2D(Collider2D other)
        {
            Debug.Log(gameObject.name + " node triggered : " + other.gameObject.name);
            // Only the object named CarSight counts, and other colliders are just logged.
            if (other.gameObject.name == "CarSight")
            {
                isInSight = true;
                isInteractive = true;
                ShowNode();
            }
        }

        protected void OnTriggerStay2D(Collider2D other)
        {
            if (other.gameObject.name == "CarSight")
            {
                isInSight = true;
                isInteractive = true;
            }
        }

        protected void OnTriggerExit2D(Collider2D other)
        {
            Debug.Log(gameObject.name + " node triggered : " + other.gameObject.name);
            if (other.gameObject.name == "CarSight")
            {
                // isInSight must be cleared before HideNode, because HideNode returns early while
                // it is true.
                isInSight = false;
                HideNode();
            }
        }

        /// <summary>
        /// Only z changes (0 when clickable, 300 when not), and x and y are kept.
        /// </summary>
        public void SetClickAble(bool b)
        {
            if (b)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, 0);
            }
            else
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, 300);
            }
        }

        public virtual void ShowNode()
        {
            isInteractive = true;

            // Finishing a running hide first lets its OnComplete run before the show starts. That
            // OnComplete resets scale to 1, sets alpha to 0 and pushes z to 300, so the two tweens
            // never animate scale and alpha at once.
            if (outSightSequence != null && outSightSequence.IsPlaying())
            {
                outSightSequence.Complete();
            }

            if (inSightSequence == null)
            {
                // On the first show, OnStart resets the node to clickable, transparent, base
                // sprite and zero scale. Scale then grows to 1 over 0.5 s with a bounce while
                // alpha fades to 1 alongside it (Join), and OnComplete pins alpha at exactly 1.
                inSightSequence = DOTween.Sequence().SetAutoKill(false).OnStart(delegate()
                    {
                        Debug.Log("Base : " + baseSprite);
                        SetClickAble(true);
                        SetVisible(false);
                        spriteRenderer.sprite = baseSprite;
                        spriteRenderer.transform.localScale = Vector3.zero;
                    })
                    .OnRewind(delegate()
                    {
                        // Replays also re-enable the renderer, which RoadNodeController turns off
                        // while the car sits on a node.
                        spriteRenderer.enabled = true;
                        SetClickAble(true);
                        SetVisible(false);
                        spriteRenderer.sprite = baseSprite;
                        spriteRenderer.transform.localScale = Vector3.zero;
                    })
                    .Append(
                        spriteRenderer.transform.DOScale(1, 0.5f)
                            .SetEase(Ease.OutBounce))
                    .Join(spriteRenderer.material.DOFade(1, 0.5f))
                    .OnComplete(delegate { SetVisible(true); });
            }
            else
            {
                // A show that is already in progress is left running rather than restarted.
                if (!inSightSequence.IsPlaying())
                    inSightSequence.Restart();
            }
        }

        public virtual void HideNode()
        {
            // A node still inside CarSight stays shown, for example when a road node tells its
            // connected nodes to hide as the car leaves.
            if (isInSight)
                return;

            isInteractive = false;

            if (inSightSequence != null && inSightSequence.IsPlaying())
            {
                inSightSequence.Complete();
            }

            if (outSightSequence == null)
            {
                // Shrinks to 0 and fades out over 0.5 s. OnComplete then restores scale 1 and sets
                // alpha 0 and z 300, leaving the node invisible and pushed back.
                outSightSequence = DOTween.Sequence().SetAutoKill(false)
                    .OnRewind(delegate { SetVisible(true); })
                    .Append(
                        spriteRenderer.transform.DOScale(0, 0.5f)
                            .SetEase(Ease.OutBounce))
                    .Join(spriteRenderer.material.DOFade(0, 0.5f))
                    .OnComplete(delegate
                    {
                        spriteRenderer.transform.localScale = Vector3.one;
                        SetVisible(false);
                        SetClickAble(false);
                    });
            }
            else
            {
                if (!outSightSequence.IsPlaying())
                    outSightSequence.Restart();
            }
        }
    }
}
