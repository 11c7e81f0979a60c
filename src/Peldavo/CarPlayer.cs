/*
 * Moves the player's car on a 2D trip map toward a target point. The target is set by arrow keys,
 * by screen-position calls from other code, or by the edge guard on the map road colliders. Update
 * steps the car toward that target each frame. On arrival it reports the target and the current
 * road node to TripSingleton and asks the TripStateManager on the same object to update. Trigger
 * callbacks keep onRoadNode on the ROAD-tagged node the car touches, and a 16-frame carSprites
 * array supplies the heading image.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace Peldavo
{
    public class CarPlayer : MonoBehaviour
    {

        /// <summary>
        /// Candidate node gathered by keyboard selection; ToString only feeds the debug log of the
        /// candidate list.
        /// </summary>
        public class RoadCompareObject
        {
            public GameObject road;
            public float distance;
            public float angle;

            public override string ToString()
            {
                return $"{road.name} : {distance} : {angle}";
            }
        }

        /// <summary>
        /// Target position, where Vector3.zero means no target, so a target exactly at the world
        /// origin with zero z is treated as none. SetMovePoint stores the car's own z in it.
        /// </summary>
        private Vector3 move = Vector3.zero;
        public Level playerLevel;

        Camera tripCamera;
        /// <summary>
        /// Set for keyboard and forced moves. While it is true, leaving a map road collider does
        /// not pull the car back. Update clears it when a move ends.
        /// </summary>
        bool forceMoving = false;
        bool isMoving = false;
        Collider2D road1;
        Collider2D road2;

        private GameObject onRoadNode;
        private Animator carAni;
        private SpriteRenderer spriteRenderer;
        public Sprite[] carSprites;

        TripStateManager stateManager;

        protected GameObject audioPlayer;


        void Awake()
        {
            DG.Tweening.DOTween.Init();
            // Each scene object is looked up by name once; if one is missing, the chained
            // GetComponent call throws here.
            tripCamera = GameObject.Find("TripCamera").GetComponent<Camera>();
            road1 = GameObject.Find("map_road1").GetComponent<Collider2D>();
            road2 = GameObject.Find("map_road2").GetComponent<Collider2D>();
            carAni = gameObject.GetComponent<Animator>();
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            stateManager = gameObject.GetComponent<TripStateManager>();
            audioPlayer = GameObject.Find("AudioPlayer");
        }

        /// <summary>
        /// Becomes true on the first frame the car actually moves and is never reset in this class.
        /// </summary>
        private bool playerControllFired = false;
        void Update()
        {
            OnKeyboardListener();

            if (move != Vector3.zero)
            {
                // Only x and y are compared because move carries the car's own z. MoveTowards
                // lands exactly on the target once it is within one step, so equality is reached;
                // the speed is 8 world units per second.
                if (transform.position.x != move.x
                 || transform.position.y != move.y)
                {
                    playerControllFired = true;
                    isMoving = true;
                    transform.position = Vector3.MoveTowards(transform.position, move, Time.deltaTime * 8f);
                    return;
                }
            }

            // fired to stop 
            if (isMoving)
            {
                // Runs on the first frame after arrival, so OnCarMoveStop fires once per move.
                OnCarMoveStop();
                isMoving = false;
                forceMoving = false;
            }

        }

        public bool isPlayerControllFired() {
            return playerControllFired;
        }

        public void OnCarMoveStop()
        {
            UpdateCarStatus();
            // RequireReceiver makes Unity log an error if no component on this object has
            // UpdateTripStatus.
            stateManager.SendMessage("UpdateTripStatus", SendMessageOptions.RequireReceiver);
            Debug.Log("car stopeed");
        }     

        public void SetPositionImmediately(Vector3 toMove)
        {
            transform.position = new Vector3(toMove.x, toMove.y, transform.position.z);

        }

        public void SetMovePoint(Vector3 toMove)
        {
            move = new Vector3(toMove.x, toMove.y, transform.position.z);
            if (audioPlayer != null)
            {
                // Every new target plays road_click, including the edge correction made in
                // OnTriggerExit2D.
                audioPlayer.SendMessage("PlaySound", "road_click", SendMessageOptions.RequireReceiver);
            }
        }

        public void SetOnRoad(GameObject road)
        {
            onRoadNode = road;
            UpdateCarStatus();
        }

        public void UpdateCarStatus()
        {

            // Reports the target point, not the car's present position, with the name of the
            // touched node, or null when no node is touched.
            Vector3 curr = move;
            string src = onRoadNode?.name;
            TripSingleton.Instance.ChangeStateFromCarPosition(curr, src);
            if (Logger.isDebugEnabled)
            {
                Debug.Log($"current road save : {src} / {curr}");
            }


        }


        public void OnKeyboardListener()
        {
            // Keyboard steering runs only on frames where the game is interactive and some key
            // went down.
            if (!TripSingleton.Instance.isGameInteractable) {
                return ;
            }
            
            if (!Input.anyKeyDown) {
                return ;
            }

            float moveX = 0f;
            float moveY = 0f;
            float move = 1;
            // 上下左右键代表上下左右
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                moveY += move;

                updateCarAngle4(Vector3.up);
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                moveY -= move;

                updateCarAngle4(Vector3.down);

            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                moveX -= move;

                updateCarAngle4(Vector3.left);
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                moveX += move;

                updateCarAngle4(Vector3.right);

            }

            // Up with Down, or Left with Right, pressed on the same frame cancel out and stop
            // here, although the sprite has already turned for each key.
            if (moveX == 0 && moveY == 0)
                return;



            // Filters every ROAD-tagged object into candidates. A candidate is not the current
            // node, not behind the car on a pressed axis, and visible to the trip camera. It is
            // also not at the car's exact position and, for a non-interactive node controller, no
            // farther than 3.6 units.
            GameObject[] roads = GameObject.FindGameObjectsWithTag("ROAD");
            List<RoadCompareObject> targetRoad = new List<RoadCompareObject>();
            foreach (GameObject road in roads)
            {
                // Skip Current Road
                if (onRoadNode != null && road == onRoadNode)
                {
                    continue;
                }


                // 1. Skip when direction is different
                if (moveY > 0 && transform.position.y > road.transform.position.y)
                {
                    continue;
                }

                if (moveY < 0 && transform.position.y < road.transform.position.y)
                {
                    continue;
                }

                if (moveX > 0 && transform.position.x > road.transform.position.x)
                {
                    continue;
                }

                if (moveX < 0 && transform.position.x < road.transform.position.x)
                {
                    continue;
                }


                Vector3 roadPos = road.transform.position;
                // WorldToScreenPoint gives pixel coordinates, so a road counts as visible when it
                // projects inside the screen rectangle.
                Vector3 scanpos = tripCamera.WorldToScreenPoint(roadPos);
                bool insideCamera = scanpos.x >= 0 && scanpos.x <= Screen.width
                    && scanpos.y >= 0 && scanpos.y <= Screen.height;


                // 2. Skip when road is out of camera
                if (!insideCamera)
                    continue;


                Vector3 moveDirect = new Vector3(moveX, moveY, 0);
                Vector3 currPos = transform.position;
                // Angle between the road-to-car vector and the pressed direction. With one arrow
                // key, the filter above leaves angles from 90 to 180. Moving right, a road at (+3,
                // 0) from the car gives 180 and a road at (+1, +1) gives 135.
                float angle = Vector2.Angle(
                    Vector3.Normalize(new Vector3(currPos.x, currPos.y, 0) - new Vector3(roadPos.x, roadPos.y, 0)),
                    moveDirect);


                float distance = Vector2.Distance(transform.position, road.transform.position);

                // 0은 현재 road 다
                if (distance == 0f)
                {
                    continue;
                } 
                    

                INodeController controller = road.GetComponent<INodeController>();
                if (controller != null) {
                    // Non-interactive nodes qualify only within 3.6 units; a road without an
                    // INodeController has no distance limit.
                    if (!controller.isInteractive && distance > 3.6f) {
                        continue ;
                    }
                }


                RoadCompareObject targetObj = new RoadCompareObject()
                {
                    road = road,
                    distance = distance,
                    angle = angle
                };

                targetRoad.Add(targetObj);


            }

            // Select nearest road
            Debug.Log($"Sort Before move : {string.Join(",\n", targetRoad)}");


            // Roads with an angle strictly between 45 and 145 sort after all others, and within
            // each group nearer roads come first. With one key that band holds roads more than 35
            // degrees off the pressed axis. In the right-move example, the road at (+3, 0),
            // distance 3, beats the road at (+1, +1), distance about 1.41.
            targetRoad.Sort((RoadCompareObject r1, RoadCompareObject r2) => {
                bool left = 45 < r1.angle && r1.angle < 145;
                bool right = 45 < r2.angle && r2.angle < 145;

                if (left && !right)
                {
                    return 1;
                }

                if (!left && right)
                {
                    return -1;
                }

                if (r1.distance < r2.distance)
                {
                    return -1;
                }

                if (r2.distance < r1.distance)
                {
                    return 1;
                }

                return 0;
            });

            if (targetRoad.Count > 0) {
                Debug.Log($"Sort move : {string.Join(",\n", targetRoad)}");

                GameObject r1 = targetRoad[0].road;
                if (r1 != null)
                {
                    Debug.Log($"Move to : {r1.name} ... pos from {transform.position} to {r1.transform.position} , dist:{targetRoad[0].distance}");

                    // Marking the move as forced keeps the map road edge guard from redirecting
                    // it.
                    forceMoving = true;
                    SetMovePoint(r1.transform.position);
                }


            }


        }


        /**
        * Update Car Move to point
        */
        public void updateMovePoint(Vector3 pos) {
            updateMovePointInner(pos, false);
            
        }
        /// <summary>
        /// Same as updateMovePoint, but forced, so the car may leave map_road1 and map_road2 on the
        /// way.
        /// </summary>
        public void updateMovePointForce(Vector3 pos) {
            updateMovePointInner(pos, true);
            
        }

        /**
        * Update Car Move to point
        */
        public void updateMovePointInner(Vector3 pos, bool forceMoving) {
            this.forceMoving = forceMoving;
            // pos is a screen position; the trip camera converts it to world space, and only its x
            // and y are kept, together with the car's own z.
            Vector3 toMovePos = tripCamera.ScreenToWorldPoint(pos);
            Vector3 toMove = new Vector3(toMovePos.x, toMovePos.y, transform.position.z);
            SetMovePoint(toMove);
            updateCarAngle(toMove);
        }


        public void updateCarAngle4(Vector3 direct4) {
            // Both sprite methods require exactly 16 frames; otherwise they log and leave the
            // sprite unchanged.
            if (carSprites == null || carSprites.Length != 16) {
                Debug.Log($"carSprites init Error : {carSprites}");
                return ;
            }

            // Index 0 is used for right, 4 for up, 8 for left and 12 for down, four frames apart
            // in the 16-frame set.
            if (direct4 == Vector3.up) {
                spriteRenderer.sprite = carSprites[4];
            } else if (direct4 == Vector3.down) {
                spriteRenderer.sprite = carSprites[12];
            } else if (direct4 == Vector3.left) {
                spriteRenderer.sprite = carSprites[8];
            } else if (direct4 == Vector3.right) {
                spriteRenderer.sprite = carSprites[0];
            }
        }

        /**
        * Update Car Angle
        */
        public void updateCarAngle(Vector3 pos) {

            if (carSprites == null || carSprites.Length != 16) {
                Debug.Log($"carSprites init Error : {carSprites}");
                return ;
            }

            // Signed angle from the car's up axis to the target, measured around -forward. With an
            // unrotated transform, a target to the right gives +90 and one to the left gives -90.
            float angle = Vector3.SignedAngle(transform.up, pos - transform.position, -transform.forward);
            int base16 = 4;
            // Each frame covers 22.5 degrees, and the cast truncates toward zero. For example, +90
            // gives -4 and index 0 for right, -90 gives 4 and index 8, and 30 gives -1.33,
            // truncated to -1, so index 3.
            int deltaIndex = (int) (-angle / (360f / 16));
            int index = base16 + deltaIndex;
            // Wraps the index into 0..15. An angle of 180 gives deltaIndex -8 and index -4, which
            // becomes 12, the down frame.
            if (index >= carSprites.Length) {
                index -= carSprites.Length;
            } else if (index < 0) {
                index += carSprites.Length;
            }

            

            if (index < 0 || index >= carSprites.Length) {
                Debug.Log($"Angle Index Error : angle : {angle} / index : {index}");
                return ;
            }

            Debug.Log($"updateCarAngle : {angle} / {deltaIndex}");
            spriteRenderer.sprite = carSprites[index];
        }


        
        /**
         * TriggerEvent
         */
        void OnTriggerStay2D(Collider2D other)
        {
            // Stay as well as Enter sets onRoadNode, so after leaving one of two overlapping
            // nodes, the one still touched is picked up again on the next physics step.
            if (other.gameObject.tag == "ROAD")
            {
                onRoadNode = other.gameObject;
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.tag == "ROAD")
            {
                onRoadNode = other.gameObject;
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.tag == "ROAD")
            {
                // Clears whatever node was stored, not only the one being left; OnTriggerStay2D
                // restores a node that is still touched.
                onRoadNode = null;
            }

            // Prevent travel to end of the map road
            if (other.gameObject.name == "map_road1" || other.gameObject.name == "map_road2")
            {
                // Forced moves may leave the map road; only free moves are pulled back.
                if (forceMoving) {
                    
                    return;
                }

                // Collider2D.ClosestPoint returns the nearest point on the collider, or the car's
                // own position if the car is inside it. Without an active road2, the car returns
                // to the edge of the collider it just left.
                Vector3 goodPos = other.ClosestPoint(transform.position);
                if (road2 != null && road2.enabled && road2.gameObject.active) {
                    
                    Collider2D otherRoad = null;
                    if (other.gameObject.name == "map_road1") {
                        otherRoad = road2;
                    } else if (other.gameObject.name == "map_road2") {
                        otherRoad = road1;
                    }



                    // With both roads present, the car goes to whichever of the two closest points
                    // is nearer. If the car is still inside the other road, that point is the car
                    // itself at distance 0, so the new target is where it stands and the move
                    // ends.
                    Vector3 pos1 = other.ClosestPoint(transform.position);
                    Vector3 pos2 = otherRoad.ClosestPoint(transform.position);

                    goodPos = pos1;
                    
                    var dist = Vector3.Distance(pos1, transform.position);

                    if (Vector3.Distance(pos2, transform.position) < dist) {
                        goodPos = pos2;
                    }
                }


                Debug.Log($"Prevent out of road to {goodPos}");
                SetMovePoint(new Vector3(goodPos.x, goodPos.y, transform.position.z));

            }

        }
    }
}
