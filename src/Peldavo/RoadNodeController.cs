/*
 * A road node that the car can drive to. Clicking it sends the car a forced move. When the car
 * object enters it, the node hides its own sprite, reveals its connected nodes and reports itself
 * to the car. When the car leaves, the sprite returns and the connected nodes are asked to hide.
 * Default sound ids are filled in during Awake, before the base hover and click handlers use them.
 */
using DG.Tweening;
using UnityEngine;


namespace Peldavo
{
    public class RoadNodeController : INodeController
    {
        protected void Awake()
        {
            base.Awake();
            // Empty sound ids fall back to the default road sounds.
            if (string.IsNullOrEmpty(hoverSoundId))
            {
                hoverSoundId = "road_hover";
            }

            if (string.IsNullOrEmpty(clickSoundId))
            {
                clickSoundId = "road_click";
            }
        }

        void Start()
        {
            // isInteractive is still false here unless a CarSight trigger has already fired, so
            // nodes start transparent and pushed to z 300.
            if (!isInteractive)
            {
                SetVisible(false);
                SetClickAble(false);
            }
        }


        void SendCarToMove(Vector3 pos)
        {
            // Unlike RoadController's updateMovePoint, this sends updateMovePointForce, passing
            // the mouse position in screen pixels.
            car.SendMessage("updateMovePointForce", pos, UnityEngine.SendMessageOptions.DontRequireReceiver);
            Debug.Log(pos);
        }

        void OnMouseDown()
        {
            base.OnMouseDown();
            if (!TripSingleton.Instance.isGameInteractable)
                return;

            if (isInteractive)
            {
                SendCarToMove(Input.mousePosition);
            }
        }

        void OnMouseExit()
        {
            base.OnMouseExit();
            if (!TripSingleton.Instance.isGameInteractable)
                return;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            base.OnTriggerEnter2D(other);
            if (other.gameObject.name == "car")
            {
                // The node's own sprite is hidden while the car is on it.
                spriteRenderer.enabled = false;

                foreach (var nc in connectedNodeList)
                {
                    nc.SendMessage("ShowNode", UnityEngine.SendMessageOptions.DontRequireReceiver);
                }

                // The car is told which road node it is now on.
                other.gameObject.SendMessage("SetOnRoad", gameObject,
                    UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            base.OnTriggerExit2D(other);
            if (other.gameObject.name == "car")
            {
                spriteRenderer.enabled = true;

                foreach (var nc in connectedNodeList)
                {
                    // Connected nodes that are still inside CarSight ignore HideNode and stay
                    // shown.
                    nc.SendMessage("HideNode", UnityEngine.SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
