// Start program: the Naninovel UIs the game asks the UI manager for, built in code and kept across
// scenes, with what Unity's inspector would wire (fields, button clicks, show/hide callbacks).
using System;
using System.Linq;
using Naninovel;
using Naninovel.UI;
using Peldavo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    public static class Uis
    {
        static readonly System.Collections.Generic.List<CustomUI> made = new System.Collections.Generic.List<CustomUI>();

        static GameObject Panel(string name)
        {
            var go = Ui(name, null, 1280, 720);
            go.AddComponent<CanvasGroup>();
            UnityEngine.Object.DontDestroyOnLoad(go);
            return go;
        }

        static T Add<T>(T ui) where T : CustomUI
        {
            made.Add(ui);
            return ui;
        }

        // Hands the built UIs to the UI manager once they are awake.
        public static void Register()
        {
            var uiManager = (UIManager)Engine.GetService<IUIManager>();
            made.ForEach(uiManager.AddUI);
            made.Clear();
        }

        static void CloseButton(GameObject panel, CustomUI ui)
        {
            var close = Button(panel.name + "Close", panel, "Close").gameObject.AddComponent<CloseUIButton>();
            close.GetComponent<Button>().onClick.AddListener(() =>
            {
                close.CloseUI();
                ui.Hide();
            });
        }

        static void OnShown(CustomUI ui, Action open, Action close = null)
        {
            ui.OnVisibilityChanged += visible => (visible ? open : close)?.Invoke();
        }

        static LabeledButton Labeled(string name, GameObject parent, Action onClick)
        {
            var go = Ui(name, parent);
            Label(go, name);
            var button = go.AddComponent<LabeledButton>();
            button.onClick.AddListener(() => onClick());
            return button;
        }

        public static void Create()
        {
            var sceneSelect = SceneSelect();
            var bgm = Bgm();
            var achv = Achievements();
            var gallery = Gallery();
            var settings = Settings();
            Title(settings, sceneSelect, bgm, achv, gallery);
            var save = Panel("SaveLoadUI");
            CloseButton(save, Add(save.AddComponent<YuleSaveLoadMenu>()));
            SideMenu();
            TripState();
            MapUi();
            NameInput();
            Chat();
        }

        static void Title(params CustomUI[] extras)
        {
            var panel = Panel("TitleUI");
            var logo = Ui("TitleLogo", panel, 800, 300);
            logo.AddComponent<Image>();
            var menu = panel.AddComponent<YuleTitleMenu>();
            menu.titleImageObject = logo;
            Button("NewGameButton", panel, "New game").gameObject.AddComponent<YulePlayScriptButton>().scriptName = "newgame";
            Button("StartTripButton", panel, "Trip").gameObject.AddComponent<StartTripModeButton>();
            Button("ContinueButton", panel, "Continue").gameObject.AddComponent<YuleTitleContinueButton>();
            Button("QLoadButton", panel, "Quick load").gameObject.AddComponent<YuleTitleQLoadButton>();
            Button("ExtraButton", panel, "Extra story").gameObject.AddComponent<YuleUnlockableButton>();
            var names = new[] { "SettingsButton", "SceneSelectButton", "MusicRoomButton", "AchievementsButton", "GalleryButton" };
            for (int i = 0; i < names.Length; i++)
            {
                var ui = extras[i];
                Button(names[i], panel, names[i].Replace("Button", ""), ui.Show);
            }
            Add(menu);
        }

        static SettingsMenu Settings()
        {
            var panel = Panel("SettingsUI");
            var dropdown = Ui("SkipTripDropdown", panel);
            dropdown.AddComponent<Dropdown>().captionText = Label(dropdown, "");
            dropdown.AddComponent<GameSettingsSkipTripModeDropdown>().modeDescArea = Ui("SkipTripDesc", panel).AddComponent<Text>();
            var ui = Add(panel.AddComponent<SettingsMenu>());
            CloseButton(panel, ui);
            return ui;
        }

        static void SideMenu()
        {
            var advControls = Ui("AdvControlPanel");
            UnityEngine.Object.DontDestroyOnLoad(advControls);
            var panel = Panel("SideMenuUI");
            var menu = panel.AddComponent<YuleSideMenuUIManager>();
            menu.AdvControlPanel = advControls;
            OnShown(menu, menu.OnShowMenu, menu.OnHideMenu);
            CloseButton(panel, Add(menu));
        }

        static void TripState()
        {
            var panel = Panel("TripStateUI");
            panel.AddComponent<Image>();
            foreach (var spot in Scenes.Spots)
            {
                Ui("minimap_" + spot.id, panel, 20, 20).AddComponent<Image>();
            }
            Ui("CarPointer", panel, 20, 20);
            var ui = panel.AddComponent<YuleTripStateUIManager>();
            ui.FoundText = Ui("FoundText", panel);
            ui.FoundText.AddComponent<TextMeshProUGUI>();
            ui.VisitText = Ui("VisitText", panel);
            ui.VisitText.AddComponent<TextMeshProUGUI>();
            CloseButton(panel, Add(ui));
        }

        static void MapUi()
        {
            var panel = Panel("MapUI");
            var map = Ui("MapImage", panel, 1280, 720);
            map.AddComponent<Image>();
            var ui = panel.AddComponent<YuleMapUIController>();
            ui.canvas = map;
            ui.carPointer = Ui("MapPointer", panel, 20, 20);
            panel.AddComponent<PlayScript>().scriptText = "@goto {play_next}";
            Add(ui);
        }

        static void NameInput()
        {
            var panel = Panel("NameInputUI");
            var field = Ui("NameField", panel);
            var input = field.AddComponent<InputField>();
            var ev = field.AddComponent<YuleInputFieldEvent>();
            input.onValueChanged.AddListener(_ => ev.OnValueChanged());
            Add(panel.AddComponent<YuleVariableInputPanel>()).Set("inputField", input);
        }

        static void Chat()
        {
            var panel = Panel("ChatPrinter");
            var content = Ui("ChatContent", panel);
            var scroll = panel.AddComponent<ScrollRect>();
            scroll.content = (RectTransform)content.transform;
            for (int i = 1; i <= 2; i++)
            {
                var message = Ui("ChatMessage" + i, content);
                message.AddComponent<CanvasGroup>();
                var stamp = Ui("Stamp" + i, message);
                stamp.AddComponent<Image>();
                stamp.SetActive(false);
                var kidoku = Ui("Kidoku" + i, message);
                kidoku.SetActive(false);
                message.AddComponent<YuleChatMessage>().Set("stampImage", stamp.GetComponent<Image>()).Set("kidoku", kidoku.transform);
            }
            var printer = panel.AddComponent<YuleChatPrinterPanel>().Set("scrollRect", scroll);
            Add(printer);
            ((TextPrinterManager)Engine.GetService<ITextPrinterManager>()).AddActor("Chat", printer);
        }

        static (ScrollRect, GameObject) List(GameObject panel, string template)
        {
            var scroll = Ui(panel.name + "Scroll", panel);
            var content = Ui(panel.name + "Content", scroll);
            var view = scroll.AddComponent<ScrollRect>();
            view.content = (RectTransform)content.transform;
            // The template stands for a prefab: an active object outside the panel.
            var button = Button(template, null, template).gameObject;
            UnityEngine.Object.DontDestroyOnLoad(button);
            return (view, button);
        }

        static CustomUI SceneSelect()
        {
            var panel = Panel("YuleSceneSelectUI");
            var (view, template) = List(panel, "SceneButton");
            var jump = template.AddComponent<YuleSceneSelectJumpButton>();
            var click = template.AddComponent<PersistentClick>();
            (click.target, click.method) = (jump, "Play");
            var ui = panel.AddComponent<YuleSceneSelectPanel>();
            ui.ScrollRectView = view;
            ui.JumpButtonTemplate = jump;
            ui.ButtonContainer = view.content;
            ui.chapterButtons = Enumerable.Range(0, 13).Select(ch => Labeled($"Chapter{ch:00}", panel, () => ui.ShowScenarioFiles(ch))).ToArray();
            OnShown(ui, ui.OnOpenPanel, ui.OnClosePanel);
            CloseButton(panel, ui);
            return Add(ui);
        }

        static CustomUI Bgm()
        {
            var panel = Panel("BgmUI");
            var (view, template) = List(panel, "BgmButton");
            var play = template.AddComponent<YuleBgmPlayButton>();
            var click = template.AddComponent<PersistentClick>();
            (click.target, click.method) = (play, "Play");
            var ui = panel.AddComponent<YuleBgmPanel>();
            ui.ScrollRectView = view;
            ui.JumpButtonTemplate = play;
            ui.ButtonContainer = view.content;
            ui.bgmCategoryButtons = Enumerable.Range(1, 6).Select(n => Labeled($"Category{n:00}", panel, () => ui.ShowBgm(n))).ToArray();
            ui.descriptionText = Ui("BgmDescription", panel).AddComponent<TextMeshProUGUI>();
            OnShown(ui, ui.OnOpenPanel, ui.OnClosePanel);
            CloseButton(panel, ui);
            return Add(ui);
        }

        static CustomUI Achievements()
        {
            var panel = Panel("AchievementUI");
            var ui = panel.AddComponent<YuleAchvPanel>();
            ui.achvButtons = Enumerable.Range(1, 14).Select(n =>
            {
                var button = Button("Button" + n, panel, "Badge " + n);
                button.gameObject.AddComponent<Image>();
                return button.gameObject.AddComponent<YuleUnlockableAchvButton>();
            }).ToArray();
            ui.tripText = Ui("TripText", panel).AddComponent<Text>();
            ui.foundBar = Ui("FoundBar", panel).AddComponent<ProgressBarPro>();
            ui.visitBar = Ui("VisitBar", panel).AddComponent<ProgressBarPro>();
            ui.ProgressText = Ui("AchvProgressText", panel).AddComponent<TextMeshProUGUI>();
            OnShown(ui, ui.OnOpenPanel, ui.OnClosePanel);
            CloseButton(panel, ui);
            return Add(ui);
        }

        static CustomUI Gallery()
        {
            var viewerPanel = Panel("CGViewer");
            viewerPanel.AddComponent<RawImage>();
            var viewer = viewerPanel.AddComponent<CGViewerPanel>();
            CloseButton(viewerPanel, Add(viewer));
            var panel = Panel("CGGalleryUI");
            var slot = Button("CGSlot", panel, "CG");
            slot.gameObject.SetActive(false);
            Ui("Thumbnail", slot.gameObject).AddComponent<RawImage>();
            var prototype = slot.gameObject.AddComponent<YuleCGGalleryGridSlot>().Set("thumbnailImage", slot.GetComponentInChildren<RawImage>(true));
            var grid = Ui("CGGrid", panel).AddComponent<YuleCGGalleryGrid>();
            grid.SlotPrototype = prototype;
            grid.SlotsContainer = grid.transform;
            var ui = panel.AddComponent<YuleCGGalleryPanel>().Set("viewerPanel", viewer).Set("grid", grid);
            CloseButton(panel, ui);
            return Add(ui);
        }
    }
}
