using System.Globalization;
using System.Linq;
using Xunit;

namespace Tests
{
    // The trip map (TripScene), jobs J12-J23: roads y=-4 (sw_49 x=-10 ... f208_s x=6) and x=6 up to f26_s y=2.
    public class TripMapTests
    {
        const string Start = "click StartTripButton";

        // Plays lines split at '|', letting the game run 2.5 s after each (a drive across the map takes 2 s).
        static string Drive(Game game, string lines) => game.Play(lines.Split('|').SelectMany(l => new[] { l, "wait 2.5" }).ToArray());

        // What the player saw, in order: "[show] ..." lines, and "No object NAME" for what is not shown.
        static string[] Seen(string log) => log.Split('\n').Select(l => l.TrimEnd('\r'))
            .Where(l => l.StartsWith("[show]") || l.StartsWith("No object")).ToArray();

        static (float x, float y) Pos(string shown)
        {
            var p = shown.Split("pos=(")[1].Split(", ");
            return (float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture));
        }

        // Script lines starting "event " that the game played.
        static string[] Played(string log) => log.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("event ")).ToArray();

        static Game WithEvents(params string[] names) => new Game().WithScripts(names.Select(n => (n, "event " + n)).ToArray());

        // J12
        [Fact]
        public void TripStartsWithTheMapSetUp()
        {
            var s = Seen(new Game().Play(Start, "wait 1", "show car", "show CalendarDayText", "show CalendarMonthText", "show CalendarTimeText",
                "show f26_s", "locale ja", "show CalendarMonthText", "show CalendarTimeText", "show ProgressText", "show FoundProgress"));
            Assert.Equal((-10f, -4f), Pos(s[0]));
            Assert.EndsWith("text=\"10\"", s[1]);
            Assert.EndsWith("text=\"Dec\"", s[2]);
            Assert.EndsWith("text=\"PM 01:00\"", s[3]);
            Assert.Contains("f26_s active=True", s[4]);
            Assert.EndsWith("text=\"12月\"", s[5]);
            Assert.EndsWith("text=\"午後 01:00\"", s[6]);
            Assert.EndsWith("text=\"Found:25%, Visited:0%\"", s[7]); // vik, in sight at sw_49
            Assert.EndsWith("value=0.25", s[8]);
        }

        // J12: the level picks nodes, start date and brightness; an unknown road falls back to sw_49; THULE hides the
        // calendar; back from the novel part the car stands where it stopped (off any road node).
        [Theory]
        [InlineData("@trippart LevelName:PROLOGUE01 StartRoadId:f249", "(2.00, -4.00", "No object f26_s", "\"8\"", "tint=0.8")]
        [InlineData("@trippart LevelName:THULE StartRoadId:nowhere", "(-10.00, -4.00", "[show] f26_s active=True", "\"?\"", "tint=1")]
        [InlineData(Start + "|click map_road1|@novelpart|@trippart", "(-2.00, -4.00", "[show] f26_s active=True", "\"10\"", "tint=0.4")]
        public void MapSetUpFollowsLevelRoadAndSave(string lines, string car, string f26, string day, string tint)
        {
            var s = Seen(Drive(new Game(), lines + "|show car|show f26_s|show CalendarDayText|show map_2560"));
            Assert.Contains("pos=" + car, s[0]);
            Assert.StartsWith(f26, s[1]);
            Assert.EndsWith(day, s[2]);
            Assert.EndsWith(tint, s[3]);
        }

        // J13, J23: no road to the left: the car only turns; right drives to sw_30 at 8 units/s, the sight following,
        // and the stop stores the time (3 units at 2.5 an hour: 1.2 h).
        [Fact]
        public void ArrowKeysDriveToTheNextRoad()
        {
            var s = Seen(new Game().Play(Start, "wait 1", "left", "wait 1", "show car", "right", "show car", "wait 1", "show car",
                "show CarSight", "show CalendarTimeText"));
            Assert.Equal((-10f, -4f), Pos(s[0]));
            Assert.Contains("sprite=car_8", s[0]);
            Assert.Equal(-9.2, Pos(s[1]).x, 0.01); // 3 frames of 1/30 s
            Assert.Equal((-7f, -4f), Pos(s[2]));
            Assert.Contains("sprite=car_0", s[2]);
            Assert.Contains("pos=(-7.00, -4.00, 5.00)", s[3]);
            Assert.EndsWith("\"PM 02:12\"", s[4]);
        }

        // J14, J15: a click on map_road2 sends the car toward (6, 1), turned to direction 1 of 16; leaving map_road1 on
        // that unforced move pulls it back to the road's edge. A road node click drives there (direction 13); the
        // forced key move from the junction up map_road2 is not pulled back.
        [Fact]
        public void ClicksDriveTheCarAndItStaysOnTheRoad()
        {
            var s = Seen(Drive(new Game(), Start + "|click map_road2|show car|click sw_30|show car|click f208_s|up|show car"));
            Assert.Equal((-7.2f, -3.4f), Pos(s[0]));
            Assert.Contains("sprite=car_1", s[0]);
            Assert.Equal((-7f, -4f), Pos(s[1]));
            Assert.Contains("sprite=car_13", s[1]);
            Assert.Equal((6f, -1f), Pos(s[2]));
            Assert.Contains("sprite=car_4", s[2]);
        }

        // J16: skogafoss comes into sight at s_1_kirku and is found; vik and sw_49 leave sight: the road hides, the spot
        // keeps its found icon.
        [Fact]
        public void SightDiscoversAndHidesNodes()
        {
            var s = Seen(new Game().Play(Start, "wait 1", "show skogafoss", "right", "wait 1", "right", "wait 1.5",
                "show skogafoss", "show vik", "show sw_49", "show ProgressText"));
            Assert.Contains("alpha=0", s[0]);
            Assert.Contains("sprite=spot_skogafoss(Clone) shown=True alpha=1", s[1]);
            Assert.Contains("sprite=map_not_visit2 shown=True alpha=1", s[2]);
            Assert.Contains("alpha=0", s[3]);
            Assert.EndsWith("\"Found:50%, Visited:0%\"", s[4]);
        }

        // J17: the preview shows above a low spot, left of a high one (viewport y 0.78); leaving hides it; a spot not
        // found shows none.
        [Fact]
        public void HoveringAFoundSpotShowsItsPreview()
        {
            var s = Seen(Drive(new Game(), Start + "|hover vik|show Preview|hover skogafoss|show Preview|click f208_s|up|up|hover myvatn|show Preview"));
            Assert.Contains("pos=(-10.00, -0.80, -1.00) sprite=pre_south_vik shown=True alpha=1", s[0]);
            Assert.Contains("sprite=pre_south_vik shown=True alpha=0", s[1]);
            Assert.Contains("pos=(2.20, 4.00, -1.00) sprite=pre_north_myvatn shown=True alpha=1", s[2]);
        }

        // J18, J16: visiting vik plays its script in novel mode; back on the map it counts as visited, 2.3 h later
        // (1.5 h + 2 units), and keeps its visited icon out of sight.
        [Fact]
        public void ClickingAFoundSpotVisitsIt()
        {
            var log = Drive(WithEvents("vik"), Start + "|click vik|@trippart|show ProgressText|show CalendarTimeText|right|right|show vik");
            Assert.Equal(new[] { "event vik" }, Played(log));
            var s = Seen(log);
            Assert.EndsWith("\"Found:25%, Visited:25%\"", s[0]);
            Assert.EndsWith("\"PM 03:18\"", s[1]);
            Assert.Contains("sprite=map_visited shown=True alpha=1", s[2]);
        }

        // J18: the script by level, with its fallbacks; with none at all the spot is not visited.
        [Theory]
        [InlineData("THULE", "vik,_vik", "_vik")]
        [InlineData("MEMORIAL", "vik,_vik", "vik")]
        [InlineData("MEMORIAL", "_vik", "_vik")]
        [InlineData("SOLO", "_vik,disabled", "disabled")]
        [InlineData("SOLO", "", null)]
        public void VisitScriptDependsOnLevel(string level, string scripts, string played)
        {
            var log = Drive(WithEvents(scripts.Split(',', System.StringSplitOptions.RemoveEmptyEntries)),
                $"@trippart LevelName:{level}|click vik|show car");
            Assert.Equal(played == null ? new string[0] : new[] { "event " + played }, Played(log));
            Assert.Equal(played == null, log.Contains("ERROR: Script not found : disabled"));
            Assert.Equal(played == null, Seen(log).Last().StartsWith("[show] car"));
        }

        // J19: a stop after 20:00 (f26_s at 21:48, map complete already unlocked) plays "night", not the highland
        // road's script, and the next trip starts the next morning at 9:00.
        [Fact]
        public void NightEndsTheDay()
        {
            var log = Drive(WithEvents("night", "highland_f26"), "@unlock achv/map_complete|" + Start
                + "|click f208_s|up|up|@trippart|show CalendarDayText|show CalendarTimeText");
            Assert.Equal(new[] { "event night" }, Played(log));
            var s = Seen(log);
            Assert.EndsWith("\"11\"", s[0]);
            Assert.EndsWith("\"AM 09:00\"", s[1]);
        }

        // J19: the first event that fires plays: prologue road (not on the trip's first stop), highland road, map
        // complete before night and highland road.
        [Theory]
        [InlineData("@trippart LevelName:PROLOGUE01 StartRoadId:sw_30|left", "2_02_1_hime")]
        [InlineData("@trippart LevelName:PROLOGUE01 StartRoadId:sw_49|right", null)]
        [InlineData("@trippart LevelName:SOLO StartRoadId:f35_s|up", "highland_f26")]
        [InlineData(Start + "|click f208_s|up|up", "map_complete")]
        public void FirstFiringEventPlays(string lines, string played)
        {
            var log = Drive(WithEvents("2_02_1_hime", "highland_f26", "map_complete", "night"), lines);
            Assert.Equal(played == null ? new string[0] : new[] { "event " + played }, Played(log));
        }

        // J19: driving sw_49 <-> f249 (4.8 h each; nights skip to 9:00) reaches the last day, 2025-12-19 15:00.
        [Fact]
        public void LastDayEndsTheTrip()
        {
            var log = Drive(WithEvents("lastday"), Start + string.Concat(Enumerable.Repeat("|click f249|click sw_49", 14)));
            Assert.Equal(new[] { "event lastday" }, Played(log));
            Assert.Contains("Total Time : 12/19/2025 18:36:00", log);
        }

        // J20: settings freeze the map (cover on, trip camera and buttons off) until closed; the side menu hides the
        // novel controls in trip mode; the save-load UI opens in QuickLoad mode and hides the trip camera. A map click
        // under a menu reaches nothing; once closed, it visits the spot.
        [Fact]
        public void TripMenusFreezeTheMap()
        {
            var log = Drive(WithEvents("vik"), Start + "|click TripSettingsButton|show SettingsUI|show TripCamera|show CoverArea|show UICanvas"
                + "|click vik|hover vik|right|show car|click SettingsUIClose|show TripCamera|show CoverArea|click TripMenuButton|show SideMenuUI"
                + "|show AdvControlPanel|click SideMenuUIClose|click TripSaveButton|show SaveLoadUI|show TripCamera|click vik|click SaveLoadUIClose"
                + "|right|show car|click vik");
            var s = Seen(log);
            Assert.Contains("visible=True", s[0]);
            Assert.Equal(new[] { "No object TripCamera", "No object UICanvas" }, new[] { s[1], s[3] });
            Assert.Contains("shown=True", s[2]);
            Assert.Equal((-10f, -4f), Pos(s[4]));
            Assert.StartsWith("[show] TripCamera active=True", s[5]);
            Assert.Contains("shown=False", s[6]);
            Assert.Contains("visible=True", s[7]);
            Assert.Equal("No object AdvControlPanel", s[8]);
            Assert.Contains("visible=True mode=QuickLoad", s[9]);
            Assert.Equal("No object TripCamera", s[10]);
            Assert.Equal((-7f, -4f), Pos(s[11]));
            Assert.Equal(new[] { "event vik" }, Played(log));
        }

        // J21: icons by spot state, counts and the car pointer (map -12.8..12.8 x -7.2..7.2 on a 1280 x 720 panel);
        // in a locale lacking the count records the texts stay as they were.
        [Fact]
        public void MinimapShowsSpotStatus()
        {
            var game = WithEvents("vik").WithResources(("Naninovel/Localization/ko/Text/CustomVariables.txt", "FoundRate: 발견\nVisitRate: 방문\n"));
            var log = Drive(game, Start + "|click vik|@trippart|right|right|click TripStateButton|show minimap_vik|show minimap_skogafoss"
                + "|show minimap_landmann|show FoundText|show VisitText|show CarPointer|click TripStateUIClose|locale ko|right|click TripStateButton|show FoundText");
            var s = Seen(log);
            Assert.EndsWith("image=map_btn_visited2", s[0]);
            Assert.EndsWith("image=map_btn_not_visit", s[1]);
            Assert.EndsWith("image=", s[2]);
            Assert.EndsWith("\"Found spots : 2/4\"", s[3]);
            Assert.EndsWith("\"Visited spots : 1/4\"", s[4]);
            Assert.Contains("pos=(-200.00, -200.00", s[5]);
            Assert.Contains("ERROR: label text null", log);
            Assert.EndsWith("\"Found spots : 2/4\"", s[6]);
        }

        // J22: a key drive plays road_click, a spot click spot_click.
        [Fact]
        public void MapSoundsPlayByKey()
        {
            var log = Drive(new Game(), Start + "|right|click vik");
            var plays = log.Split('\n').Where(l => l.StartsWith("play ")).Select(l => l.Trim());
            Assert.Equal(new[] { "play car_3_01", "play ui_menu_button_confirm_16" }, plays);
        }
    }
}
