using Xunit;
using static Tests.TitleTests;

namespace Tests
{
    // J9-J11: between novel and trip (Naninovel commands) and the skip-trip setting.
    public class ModeSwitchTests
    {
        static Game WithStory() => new Game().WithScripts(
            ("newgame", "@bgm Music/x\n@trippart LevelName:THULE StartRoadId:f35_s nextScriptName:chapter2"),
            ("chapter2", "Chapter two."),
            ("shore", "Before the label.\n# shore\nLevel is {level}."));

        // J9: from a script, skip-trip off: the state resets (the music stops), THULE with its start date,
        // the car on f35_s in TripScene; nextScriptName is not played.
        [Fact]
        public void TripPartLoadsTheTripForTheLevel()
        {
            var log = WithStory().Play("click NewGameButton", "wait 1", "show car");
            InOrder(log, "Stopped BGM Music/x", "current road : f35_s", "Total level : THULE", "Total Time : 12/15/2025 15:00:00");
            Assert.Contains("pos=(6.00, -1.00", Game.Shown(log, "car"));
            Assert.DoesNotContain("Chapter two.", log);
        }

        // J10: the script plays from its label in MainScene, the trip scene is gone; the level variable
        // set by @trippart survived its state reset (J9: custom variables kept).
        [Fact]
        public void NovelPartPlaysTheScriptAtTheLabel()
        {
            var log = WithStory().Play("click NewGameButton", "wait 1", "@novelpart ScriptName:shore Label:shore", "wait 1", "show car", "show BackTitleButton");
            Assert.Contains("Level is THULE.", log);
            Assert.DoesNotContain("Before the label.", log);
            Assert.Contains("No object car", log);
            Assert.Contains("active=True", Game.Shown(log, "BackTitleButton"));
        }

        // J9: skip-trip on: nextScriptName plays instead of the trip; a LevelName that is no Level throws
        // and nothing starts; without nextScriptName the trip runs.
        [Fact]
        public void TripPartSkipsOrRejects()
        {
            var log = WithStory().Play("click SettingsButton", "select SkipTripDropdown Skip", "click SettingsUIClose",
                "@trippart LevelName:SOLO nextScriptName:chapter2", "wait 1", "show car",
                "@trippart LevelName:BOGUS", "wait 1", "show car",
                "@trippart", "wait 1", "show car");
            InOrder(log, "Chapter two.", "No object car", "Requested value 'BOGUS' was not found", "No object car");
            Assert.Contains("active=True", Game.Shown(log, "car"));
        }

        // J11: the dropdown shows the stored value; a change stores it (seen at the next start) and shows
        // the description record.
        [Fact]
        public void SkipTripDropdownStoresTheSetting()
        {
            var game = new Game();
            var log = game.Play("show SkipTripDropdown", "click SettingsButton", "select SkipTripDropdown Skip", "show SkipTripDesc", "quit");
            Assert.Contains("text=\"Do not Skip\"", Game.Shown(log, "SkipTripDropdown"));
            Assert.Contains("text=\"The trip map is skipped and the story goes on to the next scene.\"", Game.Shown(log, "SkipTripDesc"));
            Assert.Contains("text=\"Skip\"", Game.Shown(game.Play("show SkipTripDropdown"), "SkipTripDropdown"));
        }
    }
}
