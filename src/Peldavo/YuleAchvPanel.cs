/*
 * Fills in a panel of unlockable buttons and a progress readout built from trip spot counts.
 * OnEnable fetches the Naninovel script, text and localization services, subscribes to locale
 * changes and sets the achvIds table. OnOpenPanel and HandleLanguageChanged both run InitButtons
 * and then UpdateTripStatus, so a locale switch reloads the localized button sprites and the text
 * labels. InitButtons pairs each entry of achvButtons with an id by the number in its object name.
 * ShowScenarioFiles and getScriptChapter filter the dict of scene buttons by chapter, using
 * chapterScenarioPrefixes and normalEndingScripts.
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
    public class YuleAchvPanel : CustomUI
    {
        // Scroll 뷰
        public ScrollRect ScrollRectView;

        // scene select 버튼
        public YuleSceneSelectJumpButton JumpButtonTemplate;

        // scene select 버튼이 속한 grid layout 
        public RectTransform ButtonContainer;

        // naninovel core
        IScriptManager scriptManager;
        ITextManager textManager;
        /// <summary>
        /// The handler is added in OnEnable and removed in OnDisable, so each enable and disable
        /// pair leaves no extra subscription behind.
        /// </summary>
        public ILocalizationManager localizeManager;

        // 특수 변수
        private Dictionary<string, YuleSceneSelectJumpButton> dict;


        /// <summary>
        /// Maps a chapter number to script name prefixes; getScriptChapter returns the first
        /// chapter, in dictionary enumeration order, that has a prefix the name starts with.
        /// </summary>
        private Dictionary<int, string[]> chapterScenarioPrefixes = new Dictionary<int, string[]>();
        /// <summary>
        /// Script names in this set count as chapter 0, the same as names starting with "ed_".
        /// </summary>
        private HashSet<string> normalEndingScripts;

        /// <summary>
        /// Each button's object name must be "Button" followed by a 1-based index into achvIds; for
        /// example, "Button3" gets "prologue_complete".
        /// </summary>
        public YuleUnlockableAchvButton[] achvButtons;
        /// <summary>
        /// InitButtonMetadata replaces this array on every OnEnable, so values set in the inspector
        /// are overwritten when the panel is enabled.
        /// </summary>
        public string[] achvIds;
        public Sprite[] achvButtonSprites;

        public Text tripText;
        public ProgressBarPro foundBar;
        public ProgressBarPro visitBar;
        public TextMeshProUGUI ProgressText;


        /// <summary>
        /// 초기화
        /// </summary>
        public void OnEnable()
        {
            base.OnEnable();
            this.scriptManager = Engine.GetService<IScriptManager>();
            this.textManager = Engine.GetService<ITextManager>();
            this.localizeManager = Engine.GetService<ILocalizationManager>();
            this.localizeManager.OnLocaleChanged += HandleLanguageChanged;
            this.InitButtonMetadata();
        }


        /// <summary>
        /// 끄기
        /// </summary>
        public void OnDisable()
        {
            base.OnDisable();
            this.localizeManager.OnLocaleChanged -= HandleLanguageChanged;
        }

        /// <summary>
        /// Order matters here. Position i is the id for the button named Button{i+1}, and the same
        /// string is used as the sprite file name and, with "achv/" in front, as the unlockable id.
        /// </summary>
        public void InitButtonMetadata()
        {
            // metadata
            this.achvIds = new string[]{ "pre_prologue_complete",
                                "secondday_complete",
                                "prologue_complete",
                                "chapter01_complete",
                                "suteki_complete",
                                "byu_complete",
                                "sea_complete",
                                "hildur_complete",
                                "aruvu_complete",
                                "hime_complete",
                                "keruta_complete",
                                "yule_ed_complete",
                                "map_complete",
                                "visit_complete"};
        }

        /// <summary>
        /// UI 오픈 콜백
        /// </summary>
        public void OnOpenPanel()
        {
            this.InitButtons(localizeManager.SelectedLocale);
            this.UpdateTripStatus();
        }

        /// <summary>
        /// UI 종료 콜백
        /// </summary>
        public void OnClosePanel()
        {
            Debug.Log("Close scene select ui");
        }

        /// <summary>
        /// 언어 연동
        /// </summary>
        public void HandleLanguageChanged(string locale)
        {
            this.InitButtons(locale);
            this.UpdateTripStatus();
        }



        public void UpdateTripStatus()
        {
            // Counts come from TripSingleton on every call, so each refresh reads the current trip
            // state.
            var totalspots = TripSingleton.Instance.getTotalSpots();
            var foundspots = TripSingleton.Instance.getTotalSpotsInState(NodeState.FOUND);
            var visitspots = TripSingleton.Instance.getTotalSpotsInState(NodeState.VISIT);


            // Both bars share the same total. Their Value is read back below as a fraction that is
            // scaled by 100; for example, 3 found out of 12 gives 0.25, shown as 25%.
            foundBar.SetValue(foundspots, totalspots, animate: false);
            visitBar.SetValue(visitspots, totalspots, animate: false);

            // If textManager is null, these labels are null and string.Format prints them as empty
            // text.
            var foundRateLbl = this.textManager?.GetRecordValue("FoundRate", "CustomVariables");
            var visitRateLbl = this.textManager?.GetRecordValue("VisitRate", "CustomVariables");
            // Math.Round rounds halves to even, so a Value of 0.125 gives 12.5, which is shown as
            // 12%.
            int foundrate = (int)Math.Round(foundBar.Value * 100f);
            int visitrate = (int)Math.Round(visitBar.Value * 100f);
            ProgressText.text = string.Format("{0}:{1}%, {2}:{3:d}%", foundRateLbl, foundrate, visitRateLbl, visitrate);

            var foundLbl = this.textManager?.GetRecordValue("FoundCount", "CustomVariables");
            var visitLbl = this.textManager?.GetRecordValue("VisitCount", "CustomVariables");
            // Produces two lines of the form "label : count/total", with the same total on each
            // line.
            tripText.text = string.Format("{0} : {1}/{2}\n{3} : {4}/{5}", foundLbl, foundspots, totalspots, visitLbl, visitspots, totalspots);


        }

        /// <summary>
        /// 버튼 초기화
        /// </summary>
        public void InitButtons(string locale)
        {
            Debug.Log("Init scene select buttons");


            // 버튼 이미지 로딩
            var resourcesPrefix = "Naninovel/Backgrounds/MainBackground/" + "achv" + "/";


            #region locale
            // Only "en" and "ko" add a suffix, as in "no_achv_en". Any other locale, and a null
            // locale, uses the file name without a suffix.
            string prefixedLocale = "";

            if (locale != null)
            {
                if (locale == LOCALES.en.ToString() || locale == LOCALES.ko.ToString())
                {
                    prefixedLocale = "_" + locale;
                }
            }
            #endregion

            // A single locked-state sprite is loaded once and shared by every button.
            Sprite noAchvImg = Resources.Load<Sprite>(resourcesPrefix + "no_achv" + prefixedLocale);
            foreach(var achvButton in this.achvButtons)
            {
                int btnNum = 0;
                // Every "Button" substring is removed before parsing. For example, "Button12"
                // becomes "12", which gives index 11, "yule_ed_complete".
                if (Int32.TryParse(achvButton.name.Replace("Button", ""), out btnNum))
                {
                    int btnIdx = btnNum - 1;
                    // With 14 ids, the valid numbers are 1 to 14. "Button0" or "Button15" is
                    // logged and skipped, and its button is left unchanged.
                    if (btnIdx >= this.achvIds.Length || btnIdx < 0)
                    {
                        Debug.LogError("btn name invalid exceed num " + achvButton.name);
                        continue;                        
                    }

                    // If no sprite exists at this path, Resources.Load returns null, and that null
                    // is stored as achvImg.
                    Sprite img = Resources.Load<Sprite>(resourcesPrefix + this.achvIds[btnIdx] + prefixedLocale);
                    achvButton.unlockableId = "achv/" + this.achvIds[btnIdx];
                    achvButton.notAchvImg = noAchvImg;
                    achvButton.achvImg = img;
                    // This runs after unlockableId and both sprites have been assigned, because it
                    // works from those fields.
                    achvButton.InitButtonImages();
                }
                else
                {
                    // Names that have no number after "Button" is removed are logged, and their
                    // buttons keep their previous setup.
                    Debug.LogError("Errorbtn name " + achvButton.name);
                }
            }
        }

        /// <summary>
        /// 시나리오 화면에 보여주기 (챕터 필터 활성화)
        /// </summary>
        public void ShowScenarioFiles(int chapter)
        {
            Debug.Log(chapter);
            // Every button in dict is shown or hidden. A script that matches no prefix gets
            // chapter -1, so it stays hidden for any chapter of 0 or above.
            foreach (string k in this.dict.Keys)
            {
                var btn = this.dict[k];
                if (this.getScriptChapter(k) == chapter)
                {
                    btn.gameObject.SetActive(true);
                }
                else
                {
                    btn.gameObject.SetActive(false);
                }
            }

            // 그리드뷰 리빌드
            LayoutRebuilder.ForceRebuildLayoutImmediate(this.ScrollRectView.content);
        }

        /// <summary>
        /// 스크립트의 챕터 반환
        /// </summary>
        /// <param name="scriptName">스크립트 이름 </param>
        public int getScriptChapter(string scriptName)
        {
            // Endings are checked first so they return 0 even when a chapter prefix would also
            // match; for example, "ed_true" gives 0.
            if (scriptName.StartsWith("ed_") || normalEndingScripts.Contains(scriptName))
            {
                return 0;
            }

            if (scriptName.StartsWith("ed_"))
            {
                return 0;
            }
            else
            {
                // When prefixes overlap, the chapter enumerated first wins.
                foreach (int chapter in this.chapterScenarioPrefixes.Keys)
                {
                    foreach (string prefix in this.chapterScenarioPrefixes[chapter])
                    {
                        if (scriptName.StartsWith(prefix))
                        {
                            return chapter;
                        }
                    }
                }
                // -1 means the name matched no ending rule and no chapter prefix.
                return -1;

            }
        }

    }
}
