/*
 * A clickable road: after the shared click handling, a click sends the mouse position to the car
 * object as its new move point.
 */
using UnityEngine;


namespace Peldavo
{
    public class RoadController : IInteractController
    {
        void OnMouseDown()
        {
            base.OnMouseDown();
            // An early return inside base.OnMouseDown does not stop this method, so the same
            // checks are repeated before the car is moved.
            if (!TripSingleton.Instance.isGameInteractable)
                return;

            if (!isInteractive)
            {
                return;
            }

            // Clicking a road whose renderer is disabled does not move the car.
            if (spriteRenderer.enabled)
            {
                SendCarToMove(Input.mousePosition);
            }
        }

        private void SendCarToMove(Vector3 pos)
        {
            car.SendMessage("updateMovePoint", pos, UnityEngine.SendMessageOptions.DontRequireReceiver);
            Debug.Log(pos);
        }
    }
}
