/*
 * Swaps the title logo image to match the selected locale. The first time the menu is enabled,
 * sprites are loaded once from Resources, one per value of the LOCALES enum and keyed by the
 * value's name. While enabled, the menu also listens for locale changes. Each time the menu is
 * shown or the locale changes, SetTitleImage picks the sprite whose key equals the locale string,
 * and showing also fades the logo in.
 */
using System;
using Naninovel;
using Naninovel.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Implementation of the title menu UI.
/// </summary>
namespace Peldavo
{
    [RequireComponent(typeof(CanvasGroup))]
    public class YuleTitleMenu : TitleMenu
    {
        public GameObject titleImageObject;
        private Image titleImage;
        private ILocalizationManager localizeManager;
        private Dictionary<string, Sprite> titleImageMap;
        protected override void Awake()
        {
            base.Awake();

            localizeManager = Engine.GetService<ILocalizationManager>();
            titleImage= titleImageObject.GetComponent<Image>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Failures while subscribing are logged rather than thrown, so InitSprites still runs.
            try
            {
                localizeManager.OnLocaleChanged += HandleLanguageChanged;
            }catch(Exception e)
            {
                Debug.LogException(e);
            }
            InitSprites();
        }

        public void InitSprites()
        {
            if (titleImageMap == null)
            {
                titleImageMap = new Dictionary<string, Sprite>();
                foreach(var locale in Enum.GetValues(typeof(LOCALES))) {
                    // The enum value becomes its name in the string, so the path ends with title_
                    // followed by that name. The same name becomes the dictionary key.
                    string imgPath = "Naninovel/Backgrounds/Layer2/title_" + locale;
                    var sprite = Resources.Load<Sprite>(imgPath);
                    if (sprite == null)
                    {
                        Debug.LogError("Sprite path not found : " + imgPath);
                    }
                    else
                    {
                        titleImageMap[locale+""] = sprite;
                    }
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            try
            {
                localizeManager.OnLocaleChanged -= HandleLanguageChanged;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public void HandleLanguageChanged(string selectedLanguage)
        {
            Debug.Log("Local change " + selectedLanguage);
            SetTitleImage(selectedLanguage);
        }

        public void SetTitleImage(string locale)
        {
            // Calls made before InitSprites, or for a locale with no loaded sprite, only log an
            // error and leave the current sprite.
            if (titleImageMap == null)
            {
                Debug.LogError("titleImageMap not initialized");
                return;
            }
            if (!titleImageMap.ContainsKey(locale))
            {
                Debug.LogError("Locale not found in titleImageMap : " + locale);
                return;
            }
            titleImage.sprite = titleImageMap[locale];
        }

        public override async UniTask ChangeVisibilityAsync(bool visible, float? duration = null, AsyncToken asyncToken = default)
        {

            await base.ChangeVisibilityAsync(visible, duration, asyncToken);

            if (visible)
            {
                // change logo image with current selected locale
                SetTitleImage(localizeManager?.SelectedLocale);

                // Runs after the base visibility change completes. The image's alpha tweens to 1
                // over half a second; nothing is done on hide.
                titleImage.DOFade(1, .5f);
            }
        }
    }
}
