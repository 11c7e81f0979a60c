using System.Linq;
using Xunit;

namespace Tests
{
    public class ExtrasTests
    {
        const string Ev = "Naninovel/Backgrounds/MainBackground/ev/";

        // The shipped resources plus Japanese records, a default name and CG images (stray_cg is in no slot).
        static Game Extras() => new Game().WithResources(
            ("Naninovel/Localization/ja/Text/CustomVariables.txt", "Bgm.Category.gtk: ジーティーケー\nChapter.Title.1: 第一章\n"
                + "Scene.Title.1_01_start: 始まり\nAchv.Desc.pre_prologue_complete: 初めの一歩\n"),
            ("Naninovel/Text/Script.txt", "T_DefaultName: 여행자\n"),
            ("Naninovel/Unlockables/ev/title_cg.png", null), ("Naninovel/Unlockables/ev/stray_cg.png", null),
            (Ev + "yule_eld_hichi_far_01.png", null), (Ev + "yule_eld_hichi_close_01.png", null));

        // J28: badges by unlock state and locale suffix, trip counts, a toast for an unlocked badge only.
        [Fact]
        public void AchievementsShowUnlockedBadges()
        {
            var log = Extras().Play("@unlock achv/pre_prologue_complete", "click AchievementsButton", "show Button1", "show Button2",
                "show TripText", "show AchvProgressText", "click Button1", "click Button2", "locale ko", "show Button1",
                "locale ja", "show Button1", "click Button1");
            Assert.Contains("image=pre_prologue_complete_en ", log);
            Assert.Contains("image=no_achv_en ", Game.Shown(log, "Button2"));
            Assert.Contains("text=\"Found spots : 0/120", Game.Shown(log, "TripText"));
            Assert.Contains("text=\"Found:0%, Visited:0%\"", Game.Shown(log, "AchvProgressText"));
            Assert.Contains("Toast: achv/pre_prologue_complete", log);
            Assert.Contains("achv/secondday_complete is Locked", log);
            Assert.DoesNotContain("Toast: achv/secondday", log);
            Assert.Contains("image=pre_prologue_complete_ko ", log);
            Assert.Contains("image=pre_prologue_complete ", Game.Shown(log, "Button1"));
            Assert.Contains("Toast: 初めの一歩", log);
        }

        // J29: a category shows only its tracks, also after a locale change; play stops the last track, plays the chosen
        // one and describes it.
        [Fact]
        public void MusicRoomPlaysATrack()
        {
            var log = Extras().Play("click MusicRoomButton", "click Category02", "show santa_132", "show anime_01_loop",
                "click anime_01_loop", "click anime_03_loop", "show BgmDescription", "@toast {LastPlayedBGM}", "locale ja", "show Category02",
                "click Category01", "show anime_01_loop");
            Assert.Contains("No object santa_132", log);
            Assert.Contains("active=True", Game.Shown(log, "anime_01_loop"));
            Assert.Contains("Stopped BGM Music/anime_01_loop", log);
            Assert.Contains("Playing BGM Music/anime_03_loop", log);
            Assert.Contains("text=\"anime_03_loop", Game.Shown(log, "BgmDescription"));
            Assert.Contains("Category: GTK", log);
            Assert.Contains("Toast: Music/anime_03_loop", log);
            Assert.Contains("text=\"ジーティーケー\"", Game.Shown(log, "Category02"));
            Assert.Contains("No object anime_01_loop", log);
        }

        // J30: located CGs grouped into the defined slots; each slot opens in the viewer.
        [Fact]
        public void GalleryOpensASlot()
        {
            var log = Extras().Play("click GalleryButton", "click CGSlot(Clone)", "show CGViewer", "show CGSlot(Clone)#2",
                "click CGSlot(Clone)#2", "show CGViewer");
            Assert.Contains("CG viewer shows title_cg: title_cg\n", log.Replace("\r", ""));
            Assert.Contains("texture=title_cg visible=True", log);
            Assert.Contains("texture=yule_eld_hichi_close_01 text=", Game.Shown(log, "CGSlot(Clone)#2"));
            Assert.Contains("CG viewer shows yule_eld_hichi_far_01:", log);
            Assert.Contains("texture=yule_eld_hichi_close_01 visible=True", Game.Shown(log, "CGViewer"));
            Assert.DoesNotContain("stray_cg", log);
        }

        // J31: scripts listed per chapter (endings in 0), titles relabelled by locale; a jump resets and plays.
        [Fact]
        public void SceneSelectJumpsToAScene()
        {
            var log = Extras().WithScripts(("ed_true", "Good end"), ("1_01_1_a_sleep", "Sleep end"), ("1_01_start", "Chapter one starts"))
                .Play("click SceneSelectButton", "click Chapter00", "show ed_true", "show 1_01_1_a_sleep", "show 1_01_start",
                    "click Chapter01", "show 1_01_start", "@bgm Music/santa_132", "locale ja", "click Chapter01", "show Chapter01", "click 始まり");
            Assert.Contains("active=True", Game.Shown(log, "ed_true"));
            Assert.Contains("active=True", Game.Shown(log, "1_01_1_a_sleep"));
            Assert.Contains("No object 1_01_start", log);
            Assert.Contains("active=True", Game.Shown(log, "1_01_start"));
            Assert.Contains("text=\"第一章\"", Game.Shown(log, "Chapter01"));
            Assert.Contains("Stopped BGM Music/santa_132", log);
            Assert.Contains("Chapter one starts", log);
        }

        // J32: the pointer goes to current_nodeid's place; a key hides the map and plays .play_next_<node>.
        [Fact]
        public void MapUIPointsAtTheNode()
        {
            var log = new Game().WithScripts(("map", "@set current_nodeid=vik\n@showUI MapUI\n@goto .end\n# play_next_vik\nArrived at Vik\n# end"))
                .Play("@goto map", "show MapPointer", "key Space", "show MapUI", "@set current_nodeid=nowhere", "@showUI MapUI", "show MapPointer");
            Assert.Contains("pos=(668.00, 128.38, 0.00)", Game.Shown(log, "MapPointer"));
            Assert.Contains("visible=False", Game.Shown(log, "MapUI"));
            Assert.Single(log.Split('\n'), l => l.Trim() == "Arrived at Vik");
            Assert.Contains("ERROR: nodeid not found in pre-defined [nodePosMap] : nowhere", log);
        }

        // J33: @chat Cmd:kidoku marks the last chat message read, scroll_down and scroll_up move to the bottom and
        // the top; no Cmd is an error.
        [Fact]
        public void ChatCommandReachesThePrinter()
        {
            var log = new Game().Play("@chat Cmd:kidoku", "show Kidoku2", "show Kidoku1", "@chat Cmd:scroll_down", "show ChatPrinter",
                "@chat Cmd:scroll_up", "show ChatPrinter", "@chat");
            Assert.Contains("active=True", Game.Shown(log, "Kidoku2"));
            Assert.Contains("No object Kidoku1", log);
            Assert.Equal(new[] { "scroll=0", "scroll=1" }, TitleTests.AllShown(log, "ChatPrinter").Select(l => l.Split(' ').Last(w => w.StartsWith("scroll="))));
            Assert.Contains("ERROR: Cmd not defined in @chat command", log);
        }

        // J34: Enter in the name field submits the name; pp() adds the fitting particle, or uses T_DefaultName / "Player".
        [Fact]
        public void PlayerNameTakesTheParticle()
        {
            const string particle = "@toast {pp(\"을\")}";
            var log = Extras().Play(particle, "@showUI NameInputUI", "enter NameField 지수", "show NameInputUI", particle,
                "locale ko", "@toast {CurrentLocale()}");
            Assert.Contains("Toast: 여행자를", log);
            Assert.Contains("visible=False", Game.Shown(log, "NameInputUI"));
            Assert.Contains("Toast: 지수를", log);
            Assert.Contains("Toast: ko", log);
            Assert.Contains("Toast: Player", new Game().Play(particle));
        }

        // J35: the tip's text is searched, escaped, through @openURL.
        [Fact]
        public void WebSearchTipOpensTheQuery()
        {
            Assert.Contains("OpenURL: https://www.google.com/search?q=Skogafoss+waterfall", new Game().Play("click WebSearchTip"));
        }

        // J36: the development element shows with the console on, or after 10 taps.
        [Fact]
        public void DevelopmentElementNeedsConsoleOrTenTaps()
        {
            var taps = Enumerable.Repeat("click VersionLabel", 9).ToArray();
            var log = new Game().Play(taps.Append("show DevElement").Append("click VersionLabel").Append("show DevElement").ToArray());
            Assert.Contains("No object DevElement", log);
            Assert.Contains("active=True", Game.Shown(log, "DevElement"));
            Assert.Contains("active=True", Game.Shown(new Game().PlayDev("show DevElement"), "DevElement"));
        }
    }
}
