/*
 * Places a pointer on a map image at the node named by the current_nodeid custom variable whenever
 * this UI becomes visible. A click or any key press then hides the UI and plays the PlayScript on
 * the same object. Awake fills a table of node positions. OnEnable measures the canvas image to
 * get scale ratios before it subscribes to visibility changes, so both are ready the first time
 * the pointer moves. The node last placed is kept in currentNodeId and becomes the suffix of the
 * play_next variable on close.
 */
using Naninovel.UI;
using System.Collections.Generic;
using Naninovel;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Peldavo
{
    public class YuleMapUIController : CustomUI, IPointerClickHandler
    {
        /// <summary>
        /// Maps a node id to its position in source pixels. Keys are case-sensitive and must match
        /// the custom variable's value exactly.
        /// </summary>
        private Dictionary<string, Vector2> nodePosMap;

        public GameObject canvas;
        public GameObject carPointer;

        /// <summary>
        /// Set only by a successful MovePointerToNodeId and read by closeAndNext, so an empty or
        /// unknown id leaves the previous node in place.
        /// </summary>
        public string currentNodeId = "";

        public static string CURRENT_NODEID = "current_nodeid";

        /// <summary>
        /// The source space the node coordinates are written in, with y counted from the top.
        /// InitMap divides these by the displayed image size.
        /// </summary>
        float SRC_WIDTH = 5120;
        float SRC_HEIGHT = 2880;
        float DEST_WIDTH;
        float DEST_HEIGHT;

        float half_width = 1;
        float half_height = 1;
        float divRatioX = 1;
        float divRatioY = 1;

        private void Awake()
        {
            base.Awake();
            InitPosData();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Bind to visibility and change events to react to script player.
            InitMap();
            OnVisibilityChanged += ShowMapUI;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            OnVisibilityChanged -= ShowMapUI;
        }

        public new void Update()
        {
            base.Update();
            // if the map UI is opened, then any keydown closes it
            if (Visible && Input.anyKeyDown)
            {
                closeAndNext();
            }
        }

        public void ShowMapUI(bool b)
        {
            Debug.Log("ShowMapUI : " + b);
            if (b)
            {
                string nodeid = Engine.GetService<ICustomVariableManager>().GetVariableValue(CURRENT_NODEID);
                MovePointerToNodeId(nodeid);
            }
        }
        public void MovePointerToNodeId(string nodeid)
        {
            if (nodeid == null || nodeid == "")
            {
                Debug.LogError("TARGET_NODEID variable return null");
                return;
            }
            if(!nodePosMap.ContainsKey(nodeid))
            {
                Debug.LogError("nodeid not found in pre-defined [nodePosMap] : " + nodeid);
                return;
            }
            currentNodeId = nodeid;
            Debug.Log("current nodeid : " + nodeid);
            Vector2 pos = nodePosMap[nodeid];
            Vector2 convert_pos = convertXYPosBottomLeft(pos);
            // Sets the world-space position and keeps the pointer's current z.
            carPointer.GetComponent<RectTransform>().position = new Vector3(convert_pos.x, convert_pos.y, carPointer.GetComponent<RectTransform>().position.z);
        }

        public void InitMap()
        {

            Image image = canvas.GetComponent<Image>();
            // The displayed size includes local scale. A 1280-wide rect at scale 1 gives
            // DEST_WIDTH 1280 and divRatioX 5120 / 1280 = 4.
            DEST_WIDTH = image.rectTransform.rect.width * image.rectTransform.localScale.x;
            DEST_HEIGHT = image.rectTransform.rect.height * image.rectTransform.localScale.y;

            half_width = SRC_WIDTH / 2;
            half_height = SRC_HEIGHT / 2;

            divRatioX = SRC_WIDTH / DEST_WIDTH;
            divRatioY = SRC_HEIGHT / DEST_HEIGHT;
        }

        public Vector2 convertXYPosBottomLeft(Vector2 src_pos)
        {
            float convert_y = 0;
            // With both ratios at 4, node hvit at (2044.5, 852) gives x = 2044.5 / 4 + 20 =
            // 531.125 and y = (2880 - 852) / 4 + 50 = 557. The subtraction turns the top-based
            // source y into a bottom-based one, and 20 and 50 are fixed offsets added after
            // scaling.
            float convert_x = src_pos.x/divRatioX + 20;

            convert_y = (half_height*2 - src_pos.y) / (divRatioY) + 50;

            return new Vector2(convert_x, convert_y);
        }
        public void InitPosData()
        {
            // Each call builds a new dictionary, so repeated calls replace the table rather than
            // add to it. Assigning by indexer means a repeated key overwrites the earlier entry.
            nodePosMap = new Dictionary<string, Vector2>();

            // should be unique
            nodePosMap["hvit"] = new Vector2(2044.5f, 852);
            nodePosMap["myvatn"] = new Vector2(3180, 864.5f);
            nodePosMap["raufarhofn"] = new Vector2(3533, 275);
            nodePosMap["dimmuborgir"] = new Vector2(3244, 955);
            nodePosMap["storurd"] = new Vector2(4138, 959);
            nodePosMap["ellidaey"] = new Vector2(2178, 2503);
            nodePosMap["eldhraun"] = new Vector2(2837, 2408);
            nodePosMap["vik"] = new Vector2(2592, 2566.5f);
            nodePosMap["airplane"] = new Vector2(2433, 2516);
            nodePosMap["jokul"] = new Vector2(3483, 2041);
            nodePosMap["elfhouse"] = new Vector2(1922, 2042);
            nodePosMap["airport"] = new Vector2(1352, 2084);
            nodePosMap["reykjavik"] = new Vector2(1591, 1999);
            nodePosMap["londrangar"] = new Vector2(1024, 1556);
            nodePosMap["eldgja"] = new Vector2(2715, 2132);
            nodePosMap["langisjor"] = new Vector2(2791, 1967);
            nodePosMap["vatna"] = new Vector2(3308, 1861);
            nodePosMap["thorsmork"] = new Vector2(2416, 2328);
            nodePosMap["landmann"] = new Vector2(2538, 2150.5f);
            nodePosMap["hveravellir"] = new Vector2(2375, 1464);
            nodePosMap["kerling"] = new Vector2(2471, 1628);
            nodePosMap["f35_s"] = new Vector2(2319.5f, 1725.5f);
            nodePosMap["f249"] = new Vector2(2332.5f, 2304.5f);
            nodePosMap["f208"] = new Vector2(2625.5f, 2118.5f);
            nodePosMap["f26_s"] = new Vector2(2617.5f, 1823.5f);
            nodePosMap["ne_85_4"] = new Vector2(3516.5f, 391.5f);
        }

        public void closeAndNext()
        {
            if (!Visible)
            {
                Debug.Log("YuleMapUI not visible");
                return;
            }
            // The value is .play_next_ followed by the node id, or just .play_next_ if no node was
            // ever placed. It is set before Play is called.
            Engine.GetService<ICustomVariableManager>().SetVariableValue("play_next", ".play_next_" + currentNodeId);
            Hide();
            gameObject.GetComponent<PlayScript>().Play();
        }

        // call me back when the object was hit!
        public void OnPointerClick(PointerEventData eventData)
        {
            closeAndNext();
        }

    }
}
