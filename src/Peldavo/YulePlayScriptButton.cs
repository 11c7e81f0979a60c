/*
 * Starts a new game from a named script when the button is clicked. It hides the title UI if one
 * exists, resets engine state except for the services listed in excludeFromReset, and plays the
 * script only after the reset finishes.
 */
using System;
using Naninovel;
using Naninovel.UI;
using UnityEngine;
using UnityEngine.UI;
using AsyncToken = Naninovel.AsyncToken;

namespace Peldavo
{
    public class YulePlayScriptButton : ScriptableButton
    {
        [Tooltip("Services to exclude from state reset when starting a new game.")]
        [SerializeField] private string[] excludeFromReset = Array.Empty<string>();

        private IUIManager uiManager;

        private IScriptPlayer scriptPlayer;
        private IStateManager stateManager;

        public string scriptName;

        protected override void Awake()
        {
            base.Awake();

            // Services are looked up once in Awake and reused on every click.
            scriptPlayer = Engine.GetService<IScriptPlayer>();
            stateManager = Engine.GetService<IStateManager>();
            uiManager = Engine.GetService<IUIManager>();

        }

        protected override void Start()
        {
            base.Start();
        }

        private void PlayScriptAsync()
        {
            // With no script name, a click only logs an error: the title UI stays visible and
            // state is not reset.
            if (string.IsNullOrEmpty(scriptName))
            {
                Debug.LogError("Can't start Scenario : specify start script name in the settings.");
                return;
            }
            var titleUI = uiManager.GetUI<ITitleUI>();
            if (titleUI != null) titleUI.Hide();

            // Reset game state and play the script on completion.
            stateManager.ResetStateAsync(excludeFromReset, () => scriptPlayer.PreloadAndPlayAsync(scriptName)).Forget();
        }

        protected override void OnButtonClick()
        {
            PlayScriptAsync();
        }
    }
}
