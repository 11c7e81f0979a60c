// Start program: the two scenes the game loads by name, built in code (the scene files are not
// written). Objects are created first and wake together once the scene is built, as in Unity.
using Peldavo;
using TMPro;
using UnityEngine;
using static Start.Build;

namespace Start
{
    public static class Scenes
    {
        // Road nodes along map_road1 (y = -4) and up map_road2 (x = 6); sw_49 is the start road.
        static readonly (string id, float x, float y, Level[] levels)[] roads =
        {
            ("sw_49", -10, -4, null), ("sw_30", -7, -4, null), ("s_1_kirku", -4, -4, null),
            ("s_1_skogafoss", -1, -4, null), ("f249", 2, -4, null), ("f208_s", 6, -4, null),
            ("f35_s", 6, -1, null), ("f26_s", 6, 2, new[] { Level.SOLO, Level.THULE, Level.MEMORIAL }),
        };

        // Spots beside the roads, each shown by the road named after it.
        public static readonly (string id, string area, float x, float y, string road)[] Spots =
        {
            ("vik", "south", -10, -2, "sw_49"), ("skogafoss", "south", -1, -2, "s_1_skogafoss"),
            ("landmann", "highland", 4, 0, "f35_s"), ("myvatn", "north", 4, 4, "f26_s"),
        };

        public static void MainScene()
        {
            var canvas = Ui("MainCanvas", null, 1920, 1080);
            Obj("Initialization").AddComponent<YuleInitialization>();
            var back = Button("BackTitleButton", canvas, "Back to title").gameObject.AddComponent<ButtonBackTitle>();
            back.backButton = back.GetComponent<UnityEngine.UI.Button>();
            back.backButton.onClick.AddListener(back.TaskOnClick);
            var quickLoad = Button("QuickLoadButton", canvas, "Quick load").gameObject.AddComponent<LoadLastQuickSave>();
            quickLoad.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(quickLoad.Load);
            var tip = Button("WebSearchTip", canvas, "Skogafoss waterfall").gameObject.AddComponent<YuleWebSearchButton>();
            tip.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(tip.Search);
            var dev = Button("DevElement", canvas, "Developer tools").gameObject.AddComponent<YuleDevelopmentElement>();
            Button("VersionLabel", canvas, "Version 1.0", dev.AddVisibleCount);
        }

        public static void TripScene()
        {
            var plain = "TripResource/UI/map_btn_not_visit";
            var camera = Obj("TripCamera", null, 0, 0, -10, "MainCamera").AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 7.2f;
            var map = Obj("map_2560", null, 0, 0, 10);
            map.transform.localScale = new Vector3(2560, 1440, 1);
            Renderer(map, Sprite("TripResource/UI/map_btn_not_visit", "map_2560"));
            Obj("AudioPlayer").AddComponent<AudioSource>().gameObject.AddComponent<AudioManager>();
            Obj("MapArea");
            Renderer(Obj("EffectArea", null, 0, 0, -2), Sprite(plain, "effect")).enabled = false;
            Renderer(Obj("Preview", null, 0, 0, -1), null).gameObject.AddComponent<PreviewShow>();
            var cover = Obj("CoverArea", null, 0, 0, -5);
            Renderer(cover, Sprite(plain, "cover"));
            Box(cover, 26, 15);

            TripStateManager trip = null;
            var ui = Ui("UICanvas", null, 1920, 1080);
            Ui("FoundProgress", ui).AddComponent<ProgressBarPro>();
            Ui("VisitProgress", ui).AddComponent<ProgressBarPro>();
            foreach (var name in new[] { "CalendarDayText", "CalendarMonthText", "CalendarTimeText", "ProgressText" })
            {
                Ui(name, ui).AddComponent<TextMeshProUGUI>();
            }
            Button("TripSettingsButton", ui, "Settings", () => trip.ShowNaniSettingUI());
            Button("TripMenuButton", ui, "Menu", () => trip.ShowNaniMenuUI());
            Button("TripSaveButton", ui, "Save", () => trip.ShowNaniSaveUI());
            Button("TripStateButton", ui, "Status", () => trip.ShowNaniTripStateUI());

            for (int i = 1; i <= 2; i++)
            {
                var road = Obj("map_road" + i, null, i == 1 ? -2 : 6, i == 1 ? -4 : 1, 1, "BASEROAD");
                Renderer(road, Sprite(plain, road.name));
                Box(road, i == 1 ? 20 : 1.2f, i == 1 ? 1.2f : 11);
                road.AddComponent<RoadController>();
            }

            var spots = new System.Collections.Generic.Dictionary<string, GameObject>();
            foreach (var s in Spots)
            {
                var spot = Obj(s.id, null, s.x, s.y, 0, "SPOT");
                Renderer(spot, Sprite(plain, "spot_" + s.id));
                Box(spot, 0.8f, 0.8f);
                var con = spot.AddComponent<SpotNodeController>();
                con.area = s.area;
                con.nodeid = s.id;
                spots[s.road] = spot;
            }
            foreach (var r in roads)
            {
                var road = Obj(r.id, null, r.x, r.y, 0, "ROAD");
                Renderer(road, Sprite(plain, "road_" + r.id));
                Box(road, 0.8f, 0.8f);
                var con = road.AddComponent<RoadNodeController>();
                con.area = "road";
                con.nodeid = r.id;
                con.allowLevel = r.levels;
                con.connectedNodeList = spots.TryGetValue(r.id, out var spot) ? new[] { spot } : new GameObject[0];
            }

            var car = Obj("car", null, -10, -4, 2, "Player");
            var sight = Obj("CarSight", null, -10, -4, 5);
            Box(sight, 7, 7);
            sight.AddComponent<CarSightChaser>().target = car.transform;
            Renderer(car, Sprite(plain, "car_0"));
            Box(car, 0.5f, 0.5f);
            car.AddComponent<Animator>();
            trip = car.AddComponent<TripStateManager>();
            var player = car.AddComponent<CarPlayer>();
            player.playerLevel = Level.SOLO;
            player.carSprites = new Sprite[16];
            for (int i = 0; i < 16; i++)
            {
                player.carSprites[i] = Sprite(plain, "car_" + i);
            }
        }
    }
}
