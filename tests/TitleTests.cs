using System.Linq;
using Xunit;

namespace Tests
{
    // J1-J8: start and title (MainScene), played from the start program.
    public class TitleTests
    {
        // Every "[show] NAME ..." line, in order.
        internal static string[] AllShown(string log, string name) =>
            log.Split('\n').Where(l => l.StartsWith($"[show] {name} ")).ToArray();

        // Each part is printed, after the one before it.
        internal static void InOrder(string log, params string[] parts)
        {
            int at = 0;
            foreach (var part in parts)
            {
                at = log.IndexOf(part, at, System.StringComparison.Ordinal);
                Assert.True(at >= 0, $"missing (in order): {part}\n{log}");
            }
        }

        // J1
        [Fact]
        public void StartShowsTheTitleWithTheLocaleLogo()
        {
            var log = new Game().Play("show TripSingleton", "show AutoSaveGame", "show TitleUI", "show TitleLogo");
            Assert.Contains("active=True", Game.Shown(log, "TripSingleton"));
            Assert.Contains("active=True", Game.Shown(log, "AutoSaveGame"));
            Assert.Contains("Current locale : en", log);
            Assert.Contains("visible=True", Game.Shown(log, "TitleUI"));
            Assert.Contains("image=title_en", Game.Shown(log, "TitleLogo"));
        }

        // J2: the title hides, the state resets (the music stops), then the new-game script plays.
        [Fact]
        public void NewGameResetsAndPlaysItsScript()
        {
            var log = new Game().WithScripts(("newgame", "Chapter one.")).Play("@bgm Music/x", "click NewGameButton", "show TitleUI");
            Assert.Contains("visible=False", Game.Shown(log, "TitleUI"));
            InOrder(log, "Stopped BGM Music/x", "Chapter one.");
        }

        // J3
        [Fact]
        public void TripButtonStartsSoloOnSw49()
        {
            var log = new Game().Play("click StartTripButton", "wait 1", "show TitleUI", "show car", "show CalendarDayText", "show CalendarMonthText", "show CalendarTimeText");
            Assert.Contains("visible=False", Game.Shown(log, "TitleUI"));
            Assert.Contains("current road : sw_49", log);
            Assert.Contains("Total level : SOLO", log);
            Assert.Contains("pos=(-10.00, -4.00", Game.Shown(log, "car"));
            Assert.Contains("text=\"10\"", Game.Shown(log, "CalendarDayText"));
            Assert.Contains("text=\"Dec\"", Game.Shown(log, "CalendarMonthText"));
            Assert.Contains("text=\"PM 01:00\"", Game.Shown(log, "CalendarTimeText"));
        }

        // A game whose quicksave holds a trip with the car moved to sw_30 (-7, -4).
        static Game TripSaved(out string log)
        {
            var game = new Game();
            log = game.Play("show ContinueButton", "show QLoadButton", "click StartTripButton", "wait 1", "right", "wait 2", "quit");
            return game;
        }

        // J4: hidden at a start with no save; quitting on the trip saves (J1: by SyncSaveStateManager);
        // at the next start it shows and opens the save-load UI in QuickLoad mode.
        [Fact]
        public void ContinueShowsOnceASaveExists()
        {
            var game = TripSaved(out var first);
            Assert.Contains("No object ContinueButton", first);
            Assert.Contains("Game saved to slot QuickSave1", first);
            var log = game.Play("show ContinueButton", "click ContinueButton", "show SaveLoadUI");
            Assert.Contains("active=True", Game.Shown(log, "ContinueButton"));
            Assert.Contains("visible=True mode=QuickLoad", Game.Shown(log, "SaveLoadUI"));
        }

        // J5: hidden with no save; once saved, its click hides the title and returns to the saved trip.
        [Fact]
        public void QuickLoadButtonReturnsToTheSavedTrip()
        {
            var game = TripSaved(out var first);
            Assert.Contains("No object QLoadButton", first);
            var log = game.Play("click QLoadButton", "wait 1", "show TitleUI", "show car");
            Assert.Contains("visible=False", Game.Shown(log, "TitleUI"));
            Assert.Contains("current car position : (-7.00, -4.00", log);
            Assert.Contains("pos=(-7.00, -4.00", Game.Shown(log, "car"));
        }

        // J5: with no save nothing loads; a novel save loads back into its script, by `@qload` and by
        // the scene's quick-load button (LoadLastQuickSave), without the trip scene.
        [Fact]
        public void QuickLoadOfANovelSavePlaysItsScript()
        {
            var game = new Game().WithScripts(("newgame", "Chapter one."));
            var none = game.Play("@qload", "wait 0.5");
            Assert.Contains("No quicksave to load", none);
            Assert.DoesNotContain("Loading game", none);
            game.Play("click NewGameButton", "quit");
            var log = game.Play("@qload", "wait 0.5", "click QuickLoadButton", "wait 0.5", "show car");
            Assert.Equal(2, log.Split("Chapter one.").Length - 1);
            Assert.Contains("No object car", log);
        }

        // J6: hidden until unlocked (seen at the next start); its click hides the title, resets the state
        // and plays its script.
        [Fact]
        public void UnlockedButtonPlaysItsScript()
        {
            var game = new Game().WithScripts(("_title2", "Extra story."));
            Assert.Contains("No object ExtraButton", game.Play("show ExtraButton", "@unlock achv/chapter01_complete", "quit"));
            var log = game.Play("@bgm Music/x", "click ExtraButton", "show TitleUI");
            Assert.Contains("visible=False", Game.Shown(log, "TitleUI"));
            InOrder(log, "Stopped BGM Music/x", "Extra story.");
        }

        // J7: ja, ko and en swap the logo; a locale with no logo is logged and the logo stays.
        [Fact]
        public void LogoFollowsTheLocale()
        {
            var log = new Game().Play("locale ja", "show TitleLogo", "locale ko", "show TitleLogo", "locale de", "show TitleLogo", "locale en", "show TitleLogo");
            var logos = AllShown(log, "TitleLogo").Select(l => l.Substring(l.IndexOf("image=")).Trim());
            Assert.Equal(new[] { "image=title_ja", "image=title_ko", "image=title_ko", "image=title_en" }, logos);
            Assert.Contains("Locale not found in titleImageMap : de", log);
        }

        // J8: MainScene loads again and "startgame" plays (the shipped one shows the title).
        [Fact]
        public void BackToTitleReloadsMainSceneAndPlaysStartgame()
        {
            var log = new Game().Play("click NewGameButton", "show TitleUI", "click BackTitleButton", "wait 0.5", "show TitleUI");
            var title = AllShown(log, "TitleUI");
            Assert.Contains("visible=False", title[0]);
            Assert.Contains("visible=True", title[1]);
            InOrder(log, "You have clicked the button!", "Current locale : en");
        }
    }
}
