/*
 * Drives a music room: a fixed table of tracks grouped into six categories, one play button per
 * track cloned from a template, category tabs, and a description of the last track played.
 * OnEnable fetches the text, localization and custom variable services, subscribes to locale
 * changes and rebuilds the category tables through InitMetadata. OnOpenPanel builds the buttons
 * only when none exist yet. A locale change destroys and recreates them so their titles are read
 * again in the new language. ShowBgm shows the buttons of one category and hides the rest.
 * SetCurrentPlayed is called back by a play button after its play script has run; it records the
 * track and writes its title and category into descriptionText.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Naninovel.UI;
using Naninovel.Commands;
using Naninovel;
using System.Collections.Generic;

namespace Peldavo
{
    public class YuleBgmPanel : CustomUI
    {
        // Scroll 뷰
        public ScrollRect ScrollRectView;

        // 버튼
        public YuleBgmPlayButton JumpButtonTemplate;

        // 버튼이 속한 grid layout 
        public RectTransform ButtonContainer;
        /// <summary>
        /// Tab buttons. The last two characters of each object name must parse as a 1-based index
        /// into categoryList; for example, a name ending in "03" labels the "dfs" tab. A name like
        /// "Tab3" yields "b3", which does not parse, so that tab keeps its label.
        /// </summary>
        public LabeledButton[] bgmCategoryButtons;
        public TextMeshProUGUI descriptionText;



        // naninovel core
        ICustomVariableManager variableManager;
        ITextManager textManager;
        public ILocalizationManager localizeManager;

        // 특수 변수
        private Dictionary<string, YuleBgmPlayButton> dict;
        /// <summary>
        /// The order of this list sets the 1-based category numbers used by ShowBgm and by the tab
        /// names.
        /// </summary>
        private string[] categoryList;
        private Dictionary<string, string[]> categoryToBgmList;
        /// <summary>
        /// Reverse lookup from track name to category. It is built from categoryToBgmList and used
        /// by SetCurrentPlayed for the description's second line.
        /// </summary>
        private Dictionary<string, string> bgmToCategory;
        private string currentCategory;
        /// <summary>
        /// Set by SetCurrentPlayed; currentCategory above is set by ShowBgm.
        /// </summary>
        private string currentBgm;


        /// <summary>
        /// 초기화
        /// </summary>
        public void OnEnable()
        {
            base.OnEnable();

            this.textManager = Engine.GetService<ITextManager>();
            this.localizeManager = Engine.GetService<ILocalizationManager>();
            // Paired with the removal in OnDisable, so enabling and disabling leave no duplicate
            // handler.
            this.localizeManager.OnLocaleChanged += HandleLanguageChanged;
            this.variableManager = Engine.GetService<ICustomVariableManager>();
            // Builds new tables on every enable; any buttons already in dict are kept.
            this.InitMetadata();
        }


        /// <summary>
        /// 끄기
        /// </summary>
        public void OnDisable()
        {
            base.OnDisable();
            this.localizeManager.OnLocaleChanged -= HandleLanguageChanged;
        }

        public void OnOpenPanel()
        {
            // false keeps buttons that already exist, so only the first opening creates them.
            this.InitButtons(false);
        }

        public void OnClosePanel()
        {
            Debug.Log("Close scene select ui");
        }

        public void InitMetadata()
        {
            // Each track name must be unique across all categories, because bgmToCategory.Add and
            // dict.Add throw ArgumentException on a duplicate key.
            categoryToBgmList = new Dictionary<string, string[]>();
            // Each name is used as the audio path after "Music/" in the play command and as the
            // text key after "Bgm.Title.".
            categoryToBgmList.Add("komasuke", new string[] {     "santa_132",
                                        "yule-bgm-152",
                                        "yule-bgm-duo_1",
                                        "yule-bgm-duoslow",
                            });
            categoryToBgmList.Add("gtk", new string[] {         "anime_01_loop",
                                        "anime_03_loop",
                                        "anime_04_loop",
                                        "anime_05_loop",
                                        "anime_06_loop",
                                        "anime_07_loop",
                                        "anime_10_loop",
                                        "anime_11_loop",
                                        "casual_01_loop",
                                        "casual_02_loop",
                                        "casual_03_loop",
                                        "casual_04_loop",
                                        "casual_05_loop",
                                        "rpg_08_loop",
                                        "rpg_10_loop",
                                        "rpg_14_loop",
                                        "rpg_17_loop",});
            categoryToBgmList.Add("dfs" ,new string[] {"dfs_A_good_life",
                                        "dfs_Anagramme",
                                        "dfs_At_the_fair_echo",
                                        "dfs_Beware_the_boss",
                                        "dfs_Blond_sexy_okay_for_me",
                                        "dfs_Calm_bear",
                                        "dfs_City_of_magic",
                                        "dfs_Emblem",
                                        "dfs_Follow_me",
                                        "dfs_Happy_lake",
                                        "dfs_Here_we_go",
                                        "dfs_Hey_cowboy",
                                        "dfs_Hide_and_seek",
                                        "dfs_Joke",
                                        "dfs_La_pomme",
                                        "dfs_La_rencontre",
                                        "dfs_La_voie_divine",
                                        "dfs_Lonesome_cowboy",
                                        "dfs_Medieval_fiesta",
                                        "dfs_Mououahah",
                                        "dfs_Mystery_place",
                                        "dfs_Northern_dusk",
                                        "dfs_Oinions",
                                        "dfs_Oriental_time",
                                        "dfs_Pirate_tavern",
                                        "dfs_Playng_in_water",
                                        "dfs_Silent_walk",
                                        "dfs_Simple_romance",
                                        "dfs_So_sex",
                                        "dfs_Spring",
                                        "dfs_Spy_toon",
                                        "dfs_Suspens_pirate",
                                        "dfs_The_village",
                                        "dfs_Tiny_army",
                                        "dfs_Treasure",
                                        "dfs_Tribe",
                                        "dfs_WTF",
                                        "dfs_Wake_up",
                                        "dfs_hero_blonde_productor",
                                        "dfs_home",
                                        "dfs_myst",
                                        "dfs_super_hero",});
            categoryToBgmList.Add("potion", new string[] {"Cue_Nature_2",
                                        "Cue_Nostalgic_Story",
                                        "Cue_Solitude",
                                        "Locations_Village",
                                        "Song_Mistery",
                                        "Song_VisitingHerForest",
                                        "rpg_Cue_Nature",
                                        "rpg_Exploration_Cave",
                                        "rpg_Exploration_ForestMagic",
                                        "rpg_Exploration_Friendly_Land",
                                        "rpg_Exploration_Mystery",
                                        "rpg_Exploration_Mystical_Place",
                                        "rpg_Exploration_Mystical_Place2",
                                        "rpg_Humorous_Exploration",
                                        "rpg_Humorous_Stealth",
                                        "rpg_Locations_Court_Song",
                                        "rpg_Locations_Happy_Village",
                                        "rpg_Locations_House",
                                        "rpg_Locations_Medieval_Tavern_Song",});
            categoryToBgmList.Add("pzl", new string[] {"pzl_Deep_Investigation",
                                        "pzl_Focus_on_This",
                                        "pzl_In_a_Hurry",
                                        "pzl_Waiting_for_your_Answer",});
            categoryToBgmList.Add("mega", new string[] {"fear_mega_Mystical_House",
                                        "fear_mega_Story_at_Night",
                                        "fear_mega_evil_is_near",
                                        "fear_mega_funny_horror",
                                        "guitar3_bass1_drums4_grinder1_fatsaw1",
                                        "mega_Casual_Funny",
                                        "mega_Casual_Theme_1",
                                        "mega_Casual_Theme_2",
                                        "mega_Casual_Theme_3",
                                        "mega_Casual_Theme_4",
                                        "mega_HiddenFear",
                                        "mega_Soft_Relaxing",});
            // Must list exactly the keys of categoryToBgmList. A name missing from that dictionary
            // makes the lookup below throw KeyNotFoundException.
            this.categoryList = new string[] {
                "komasuke", "gtk", "dfs", "potion", "pzl", "mega"
            };

            bgmToCategory = new Dictionary<string, string>();
            foreach(var category in categoryList)
            {
                foreach(var bgmName in categoryToBgmList[category])
                {
                    // For example, this adds "dfs_Joke" mapped to "dfs".
                    bgmToCategory.Add(bgmName, category);
                }
            }
        }

        public void HandleLanguageChanged(string locale)
        {
            // true forces every button to be recreated so its title is read in the new language.
            this.InitButtons(true);
        }



        /// <summary>
        /// 버튼 초기화
        /// </summary>
        public void InitButtons(bool reset)
        {
            Debug.Log("Init bgm select buttons");
            // The buttons are built on the first call, or on any call with reset; otherwise the
            // call does nothing.
            if (this.dict == null || reset)
            {
                // Unity destroys these objects at the end of the frame, so old and new buttons sit
                // in the container together until then.
                if (this.dict != null)
                {
                    foreach (var oldButton in this.dict.Values)
                        if (oldButton != null) Destroy(oldButton.gameObject);
                }
                this.dict = new Dictionary<string, YuleBgmPlayButton>();
                // Buttons are added to the container in the dictionary's enumeration order, which
                // sets their sibling order in the grid.
                foreach (var category in this.categoryToBgmList.Keys)
                {
                    foreach (string bgm in categoryToBgmList[category])
                    {
                        var btn = Instantiate(this.JumpButtonTemplate, this.ButtonContainer, false);
                        // A null or empty title falls back to the track name inside SetBgmInfo.
                        var labelText = this.textManager?.GetRecordValue("Bgm.Title." + bgm, "CustomVariables");
                        btn.SetBgmInfo(bgm, labelText);
                        // Every button starts hidden, and ShowBgm decides which ones appear.
                        btn.gameObject.SetActive(false);
                        this.dict.Add(bgm, btn);
                    }
                }


                if (bgmCategoryButtons != null)
                {
                    foreach (var categoryBtn in bgmCategoryButtons)
                    {
                        // Reads the last two characters of the name as the tab number; for
                        // example, "Category02" gives 2, which maps to "gtk".
                        var reverseindex = categoryBtn.name.Substring(categoryBtn.name.Length - 2);
                        int catIdx = 0;
                        if (Int32.TryParse(reverseindex, out catIdx))
                        {
                            int catListIdx = catIdx - 1;
                            if (catListIdx >= 0 && catListIdx < categoryList.Length)
                            {
                                string category = this.categoryList[catListIdx];
                                Text labelText = categoryBtn.Label;
                                var categoryLabel = this.textManager.GetRecordValue("Bgm.Category." + category, "CustomVariables");
                                // A tab keeps its existing text when it has no Label or when no
                                // localized category name is found.
                                if (labelText != null && categoryLabel != null)
                                {
                                    labelText.text = categoryLabel;
                                }
                            }
                        }
                    }
                }



            }
        }

        /// <summary>
        /// Reached through SendMessage from YuleBgmPlayButton after its play script has run.
        /// </summary>
        public void SetCurrentPlayed(string bgmname)
        {
            this.currentBgm = bgmname;
            if (this.descriptionText != null)
            {
                string fulltext = "";
                var labelText = this.textManager?.GetRecordValue("Bgm.Title." + bgmname, "CustomVariables");
                // A missing or empty title falls back to the raw track name.
                if (string.IsNullOrEmpty(labelText))
                {
                    fulltext = bgmname;
                }
                else
                {
                    fulltext = labelText;
                }

                // Stores the same "Music/" path that the play command used. This runs only when
                // descriptionText is assigned, because it sits inside that check.
                this.variableManager.SetVariableValue("LastPlayedBGM", "Music/" + bgmname);
                // Tracks that belong to no category get no second line.
                if(this.bgmToCategory.ContainsKey(bgmname))
                {
                    string category = this.bgmToCategory[bgmname];
                    var bgmCategoryLabel = this.textManager?.GetRecordValue("Bgm.CategoryLabel", "CustomVariables");
                    var categoryLabel = this.textManager?.GetRecordValue("Bgm.Category." + category, "CustomVariables");
                    // For "dfs_Joke", the result is its title, a line break, then the category
                    // label and the localized "dfs" name separated by a space.
                    fulltext = fulltext + "\n" + bgmCategoryLabel + " " + categoryLabel;
                }
                this.descriptionText.text = fulltext;
            }

        }

        /// <summary>
        /// 카테고리의 BGM 버튼만 보여주기
        /// </summary>
        public void ShowBgm(int categoryIndex)
        {
            // Tabs pass 1-based numbers, so ShowBgm(1) selects "komasuke".
            categoryIndex--;
            Debug.Log(categoryIndex);
            // An out-of-range number is logged, and the visible buttons stay as they were.
            if(categoryIndex < 0 || categoryIndex >= this.categoryList.Length)
            {
                Debug.LogError("bgm category index error : " + categoryIndex + " / " + categoryList.Length);
                return;
            }

            string category = categoryList[categoryIndex];
            this.currentCategory = category;
            foreach (var k in this.categoryToBgmList.Keys)
            {
                foreach(var bgm in categoryToBgmList[k])
                {
                    // Every track in the tables must have a button in dict, so InitButtons has to
                    // run before this; otherwise the lookup throws.
                    var btn = this.dict[bgm];
                    if (k == category)
                    {
                        btn.gameObject.SetActive(true);
                    }
                    else
                    {
                        btn.gameObject.SetActive(false);
                    }
                }
            }

            // 그리드뷰 리빌드
            LayoutRebuilder.ForceRebuildLayoutImmediate(this.ScrollRectView.content);
        }
    }
}
