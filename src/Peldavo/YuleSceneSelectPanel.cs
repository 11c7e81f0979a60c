/*
 * Lists scene-select buttons by chapter. On enable it fetches services, subscribes to locale
 * changes, and fills the prefix table and the set of endings. The first OnOpenPanel call creates
 * one hidden button per located script, labelled from its Scene.Title record. A locale change
 * destroys and rebuilds the buttons and relabels the chapter buttons. ShowScenarioFiles then shows
 * only the buttons whose script maps to the requested chapter through getScriptChapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Naninovel;
using Naninovel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Peldavo
{
    public class YuleSceneSelectPanel : CustomUI
    {
        public ScrollRect ScrollRectView;
        public YuleSceneSelectJumpButton JumpButtonTemplate;
        public RectTransform ButtonContainer;
        public LabeledButton[] chapterButtons;

        private IScriptManager scriptManager;
        private ITextManager textManager;

        public ILocalizationManager localizeManager;

        private Dictionary<string, YuleSceneSelectJumpButton> dict = null;

        /// <summary>
        /// Maps a chapter number to script name prefixes. Chapters 6 to 9 split the scripts
        /// starting with 6_ by their two-digit number, so 6_07 belongs to chapter 7.
        /// </summary>
        private Dictionary<int, string[]> chapterScenarioPrefixes = new Dictionary<int, string[]>();
        /// <summary>
        /// Scripts grouped under chapter 0 with the ed_ scripts, even though their names carry a
        /// chapter prefix.
        /// </summary>
        private HashSet<string> normalEndingScripts = null;

        public void OnEnable()
        {
            base.OnEnable();
            scriptManager = Engine.GetService<IScriptManager>();
            textManager = Engine.GetService<ITextManager>();
            localizeManager = Engine.GetService<ILocalizationManager>();
            localizeManager.OnLocaleChanged += HandleLanguageChanged;
            InitScenarios();
        }

        public void OnDisable()
        {
            base.OnDisable();
            localizeManager.OnLocaleChanged -= HandleLanguageChanged;
        }

        public void OnOpenPanel()
        {
            InitButtons(false);
        }

        public void OnClosePanel()
        {
            Debug.Log("Close scene select ui");
        }

        public void InitScenarios()
        {
            chapterScenarioPrefixes.Clear();
            chapterScenarioPrefixes.Add(1, new string[] { "1_" });
            chapterScenarioPrefixes.Add(2, new string[] { "2_" });
            chapterScenarioPrefixes.Add(3, new string[] { "3_" });
            chapterScenarioPrefixes.Add(4, new string[] { "4_" });
            chapterScenarioPrefixes.Add(5, new string[] { "5_" });
            chapterScenarioPrefixes.Add(6, new string[] { "6_01", "6_02", "6_03", "6_04", "6_05" });
            chapterScenarioPrefixes.Add(7, new string[] { "6_06", "6_07", "6_08", "6_09" });
            chapterScenarioPrefixes.Add(8, new string[] { "6_10", "6_11", "6_12", "6_13" });
            chapterScenarioPrefixes.Add(9, new string[] { "6_14", "6_15", "6_16" });
            chapterScenarioPrefixes.Add(10, new string[] { "7_" });
            chapterScenarioPrefixes.Add(11, new string[] { "8_" });
            chapterScenarioPrefixes.Add(12, new string[] { "9_" });

            normalEndingScripts =
            new HashSet<string>(new string[] { "1_01_1_a_sleep"
                                                , "1_01_1_b_fgo"
                                                , "1_01_1_c_pass"
                                                , "1_01_2_nigeru"
                                                , "1_02_1_oriro"
                                                , "3_01_1_harem"
                                                , "3_01_1_makaseru"
                                                , "3_01_1_penti"
                                                , "3_01_1_seiheki"
                                                , "3_01_1_sekininn"
                                                , "3_01_1_sukida"
                                                , "3_01_2_hukairi"
                                                , "3_01_2_majime"
                                                , "3_01_2_orosu"
                                                , "3_01_2_unmei"
                                                , "3_01_2_yome" });
        }

        public void HandleLanguageChanged(string locale)
        {
            InitButtons(true);
        }
        public async void InitButtons(bool reset)
        {
            Debug.Log("Init scene select buttons");
            // Without reset, the buttons are built only once. dict is replaced before the await,
            // so a call without reset that arrives while scripts are still being located sees a
            // non-null dict and skips rebuilding.
            if (dict == null || reset)
            {
                if (dict != null)
                {
                    foreach (var oldButton in dict.Values)
                        if (oldButton != null) Destroy(oldButton.gameObject);
                }
                dict = new Dictionary<string, YuleSceneSelectJumpButton>();
                var locatedScripts = await scriptManager.LocateScriptsAsync();


                foreach (var scriptName in locatedScripts)
                {
                    // Each button is parented to ButtonContainer and stays inactive until
                    // ShowScenarioFiles picks its chapter. Whatever GetRecordValue returns becomes
                    // the label, and SetScript replaces a null with the script name.
                    var newButton = Instantiate(JumpButtonTemplate, ButtonContainer, false);
                    newButton.SetScript(scriptName, textManager.GetRecordValue("Scene.Title."+scriptName, "CustomVariables"));
                    newButton.gameObject.SetActive(false);
                    dict.Add(scriptName, newButton);
                }

                // update chapter button locales
                if (chapterButtons != null)
                {
                    foreach (LabeledButton lb in chapterButtons)
                    {
                        // The chapter number comes from the last two characters of the button's
                        // object name. A name ending in 07 parses to 7 and looks up
                        // Chapter.Title.7; names whose ending does not parse keep their label.
                        string lastTwo = lb.name.Substring(lb.name.Length - 2);
                        int ch = 0;
                        if (Int32.TryParse(lastTwo, out ch))
                        {
                            var lbText = lb.Label;

                            string l10nTxt = textManager.GetRecordValue("Chapter.Title." + ch, "CustomVariables");
                            if (lbText != null && l10nTxt != null)
                            {
                                lbText.text = l10nTxt;
                            }

                        }



                    }
                }
            }
        }

        public void ShowScenarioFiles(int chapter)
        {
            Debug.Log(chapter);
            foreach (string key in dict.Keys)
            {
                YuleSceneSelectJumpButton btn = dict[key];
                // Every button is set active or inactive on each call, so showing one chapter
                // hides all others. Scripts mapped to -1 stay hidden unless -1 itself is
                // requested.
                if (getScriptChapter(key) == chapter)
                {
                    btn.gameObject.SetActive(true);
                }
                else
                {
                    btn.gameObject.SetActive(false);
                }
            }
            // Rebuilds the layout at once so the scroll content's size reflects the buttons just
            // activated.
            LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollRectView.content);
        }

        public int getScriptChapter(string scriptName)
        {
            // Endings are checked before the prefixes, so a listed ending such as 1_01_1_a_sleep
            // returns 0 instead of chapter 1.
            if(scriptName.StartsWith("ed_") || normalEndingScripts.Contains(scriptName))
            {
                return 0;
            }
            if (scriptName.StartsWith("ed_")) {
                return 0;
            }

            // The first matching prefix wins. No prefix of one chapter matches names of another,
            // so enumeration order does not change the result. Names that match nothing, such as
            // 6_17_x, return -1.
            foreach (int key in chapterScenarioPrefixes.Keys)
            {
                string[] values = chapterScenarioPrefixes[key];
                foreach (string val in values)
                {
                    if (scriptName.StartsWith(val))
                    {
                        return key;
                    }
                }
            }

            return -1;
        }
    }
}
