/*
 * A settings dropdown for skipping trip mode. It fills two options and selects the one that
 * matches TripSingleton's current setting. When the choice changes, it writes the choice back to
 * TripSingleton and shows a matching description from the DefaultUI records. Services are fetched
 * in Awake so that OnEnable and the description code can use them. The locale subscription is
 * taken on enable, dropped on disable, and rebuilds the options when the language changes.
 */
using System.Collections.Generic;
using Naninovel;
using Naninovel.UI;
using UnityEngine;
using UnityEngine.UI;


namespace Peldavo
{
    /// <summary>
    /// Implements changing the skip trip mode setting.
    /// </summary>
    public class GameSettingsSkipTripModeDropdown : ScriptableDropdown
    {
        public Text modeDescArea;

        /// <summary>
        /// The enum values double as option indices, because InitializeOptions puts NotSkipTrip at
        /// index 0 and SkipTrip at index 1.
        /// </summary>
        public enum SkipTripMode
        {
            NotSkipTrip,
            SkipTrip
        }

        [ManagedText("DefaultUI")]
        protected static string NotSkipTrip = "Do not Skip";

        [ManagedText("DefaultUI")]
        protected static string SkipTrip = "Skip";

        private ITextManager textManager;
        private IStateManager stateManager;

        protected override void Awake()
        {
            base.Awake();
            stateManager = Engine.GetService<IStateManager>();
            textManager = Engine.GetService<ITextManager>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The options are rebuilt on every enable, so the shown value follows TripSingleton's
            // setting even if it changed while the menu was hidden.
            InitializeOptions();

            if (Engine.TryGetService<ILocalizationManager>(out var localization))
                localization.OnLocaleChanged += HandleLocaleChanged;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Unsubscribing here pairs with the subscription in OnEnable, so repeated enables do
            // not stack handlers.
            if (Engine.TryGetService<ILocalizationManager>(out var localization))
                localization.OnLocaleChanged -= HandleLocaleChanged;
        }

        protected override void OnValueChanged(int value)
        {
            // Only index 1 turns skipping on, and any other value, valid or not, turns it off.
            TripSingleton.Instance.SetSkipTripMode(value == (int)SkipTripMode.SkipTrip);
            SetDescriptionText(value);
        }

        public void SetDescriptionText(int value)
        {
            // Nothing happens until both the description Text and the text service exist. An index
            // outside the enum shows the number instead, for example "Invalid value 2".
            if (modeDescArea != null && textManager != null)
            {
                string result = "";

                if (value == (int)SkipTripMode.SkipTrip)
                {
                    result = textManager.GetRecordValue("SettingsMenu.SkipTrip.Desc", "DefaultUI");
                }
                else if (value == (int)SkipTripMode.NotSkipTrip)
                {
                    result = textManager.GetRecordValue("SettingsMenu.NotSkipTrip.Desc", "DefaultUI");
                }
                else
                {
                    result = $"Invalid value {value}";
                }

                modeDescArea.text = result;
            }
        }

        private void InitializeOptions()
        {
            // Rebuilding from the static label strings picks up their current values, which is why
            // a locale change simply calls this method again.
            var options = new List<string> { NotSkipTrip, SkipTrip };
            UIComponent.ClearOptions();
            UIComponent.AddOptions(options);
            UIComponent.value = TripSingleton.Instance.isSkipTripMode() ? (int)SkipTripMode.SkipTrip : (int)SkipTripMode.NotSkipTrip;
            UIComponent.RefreshShownValue();
        }

        private void HandleLocaleChanged(string locale) => InitializeOptions();
    }
}
