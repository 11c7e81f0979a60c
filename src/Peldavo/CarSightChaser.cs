/*
 * Each frame, moves this object to the target's x and y while keeping its own z, so it follows the
 * target across the 2D plane at a fixed depth.
 */
using UnityEngine;


namespace Peldavo
{
    public class CarSightChaser : MonoBehaviour
    {
        private Camera tripCamera;
        public Transform target;
        void Awake()
        {
        tripCamera = GameObject.Find("TripCamera").GetComponent<Camera>();
        }

        // Update is called once per frame
        void Update()
        {
            Vector3 tpos = target.transform.position;
            Vector3 cpos = this.transform.position;
            // The position is written only when x or y differs from the target's.
            if (tpos.x != cpos.x || tpos.y != cpos.y)
            {
                this.transform.position = new Vector3(tpos.x, tpos.y, this.transform.position.z);
            }
        }
    }
}
