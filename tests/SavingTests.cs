using Xunit;

namespace Tests
{
    public class SavingTests
    {
        // J24: the quit save in trip mode keeps level, road, time and position; loading it returns to the car there.
        [Fact]
        public void TripSaveReturnsToTheCarsPlace()
        {
            var game = new Game();
            game.Play("click StartTripButton", "wait 1", "right", "wait 2", "quit");
            var log = game.Play("click QLoadButton", "wait 1", "show car", "show CalendarTimeText");
            Assert.Contains("Load Trip State : [Trip mode] Level: SOLO", log);
            Assert.Contains("LastNode: sw_30", log);
            Assert.Contains("text=\"PM 02:12\"", Game.Shown(log, "CalendarTimeText"));
            Assert.Contains("pos=(-7.00, -4.00, 2.00)", Game.Shown(log, "car"));
        }

        // J24: the trip map reloaded while open (@qload on the map) stays in trip mode: locale relabels it, the quit
        // saves the trip, and the next game's @qload brings the car back.
        [Fact]
        public void TripReloadedOnTheMapStaysInTripMode()
        {
            var game = new Game();
            game.Play("click StartTripButton", "wait 1", "right", "wait 2", "quit");
            var log = game.Play("click StartTripButton", "wait 1", "@qload", "wait 2", "locale ja", "wait 1", "show CalendarMonthText", "quit");
            Assert.Contains("text=\"12月\"", Game.Shown(log, "CalendarMonthText"));
            Assert.Contains("Save state local : [Trip mode] Level: SOLO", log);
            log = game.Play("@qload", "wait 2", "show car");
            Assert.Contains("pos=(-7.00, -4.00, 2.00)", Game.Shown(log, "car"));
        }

        // J24: loading a novel save while on the trip map unloads TripScene and goes on with the story.
        [Fact]
        public void NovelSaveLeavesTheTripMap()
        {
            var game = new Game().WithScripts(("newgame", "Story begins"));
            game.Play("click NewGameButton", "quit");
            var log = game.Play("click StartTripButton", "wait 1", "show car", "@qload", "wait 1", "show car", "show BackTitleButton");
            Assert.Contains("active=True", Game.Shown(log, "car"));
            Assert.Contains("No object car", log);
            Assert.Contains("active=True", Game.Shown(log, "BackTitleButton"));
            Assert.Contains("Story begins", log);
        }

        // J25: spots found on a trip are kept in the global state and loaded by the next game.
        [Fact]
        public void FoundSpotsOutlastTheGame()
        {
            var game = new Game();
            game.Play("click StartTripButton", "wait 1", "quit");
            var log = game.Play("click AchievementsButton", "show TripText", "show AchvProgressText");
            Assert.Contains("text=\"Found spots : 1/120", Game.Shown(log, "TripText"));
            Assert.Contains("text=\"Found:1%, Visited:0%\"", Game.Shown(log, "AchvProgressText"));
        }

        // J26: quitting at the title saves nothing; quitting in the story quick-saves slot 1.
        [Fact]
        public void QuitSavesOnlyAwayFromTheTitle()
        {
            var game = new Game().WithScripts(("newgame", "Story begins"));
            Assert.DoesNotContain("Game saved", game.Play("quit"));
            Assert.Contains("No object QLoadButton", game.Play("show QLoadButton", "quit"));
            Assert.Contains("Game saved to slot QuickSave1.", game.Play("click NewGameButton", "quit"));
            Assert.Contains("active=True", Game.Shown(game.Play("show QLoadButton"), "QLoadButton"));
        }

        // J27: Cmd:delete_all_save clears the saves and settings; another Cmd is only logged; no Cmd is an error.
        [Fact]
        public void DevCommandDeletesAllSaves()
        {
            var game = new Game();
            game.Play("click SettingsButton", "select SkipTripDropdown Skip", "click StartTripButton", "wait 1", "quit");
            var log = game.Play("@yuledev Cmd:list", "@yuledev", "click SettingsButton", "show SkipTripDropdown", "show QLoadButton",
                "@yuledev Cmd:delete_all_save");
            Assert.Contains("ERROR: Cmd not defined in @yuledev command", log);
            Assert.Contains("active=True", Game.Shown(log, "QLoadButton"));
            Assert.Contains("text=\"Skip\"", Game.Shown(log, "SkipTripDropdown"));
            log = game.Play("click SettingsButton", "show SkipTripDropdown", "show QLoadButton");
            Assert.Contains("No object QLoadButton", log);
            Assert.Contains("text=\"Do not Skip\"", Game.Shown(log, "SkipTripDropdown"));
        }
    }
}
