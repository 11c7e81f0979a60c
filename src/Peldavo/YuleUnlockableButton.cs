/*
 * Title-screen button that starts another scenario, by default the script _title2, once
 * unlockableId is unlocked. A locked button deactivates itself at Start. A click hides the title
 * menu, resets the engine state except the services listed in excludeFromReset, and then preloads
 * and plays scriptName.
 */
using System;
using UnityEngine;
using System.Diagnostics.CodeAnalysis;
using Naninovel;
using Naninovel.UI;
using UnityEngine.UI;

namespace Peldavo {
    public class YuleUnlockableButton : ScriptableButton
    {
        [Tooltip("Services to exclude from state reset when starting a new game.")]
        [SerializeField] private string[] excludeFromReset = Array.Empty<string>();

        [SerializeField] public string unlockableId = "achv/chapter01_complete";
        [SerializeField] public string scriptName = "_title2";
        private Naninovel.IUnlockableManager unlockableManager;
        private Naninovel.UI.TitleMenu titleMenu;
        private Naninovel.IScriptPlayer scriptPlayer;
        private Naninovel.IStateManager stateManager;
        protected override void Awake()
        {
            base.Awake();

            scriptPlayer = Naninovel.Engine.GetService<Naninovel.IScriptPlayer>();
            titleMenu = GetComponentInParent<Naninovel.UI.TitleMenu>();
            unlockableManager = Naninovel.Engine.GetService<Naninovel.IUnlockableManager>();
            stateManager = Naninovel.Engine.GetService<Naninovel.IStateManager>(); 
        }

        protected override void Start()
        {
            base.Start();
            // Checked only at Start, so a later unlock does not show a button that is already
            // hidden.
            if (!unlockableManager.ItemUnlocked(unlockableId))
            {
                gameObject.SetActive(false);
            }
        }


        private void PlayScriptAsync()
        {
            // With no script name, the click only logs, and the title menu stays visible.
            if (string.IsNullOrEmpty(scriptName))
            {
                Debug.LogError("Can't start Scenario : specify start script name in the settings.");
                return;
            }

            titleMenu.Hide();
            
            // Reset state and load start script on success.
            stateManager.ResetStateAsync(excludeFromReset, () =>
                scriptPlayer.PreloadAndPlayAsync(scriptName))
                .Forget();
        }

        protected override void OnButtonClick()
        {
            PlayScriptAsync();
        }
    }
}
