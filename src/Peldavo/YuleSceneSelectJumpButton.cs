/*
 * A scene-select entry that, when Play is called, hides the title UI and the UI registered as
 * YuleSceneSelectUI, then resets the engine and preloads and plays its script. SetScript assigns
 * the script and the label text. The UI manager is fetched in OnEnable, so both UI lookups are
 * skipped if Play runs before the object is enabled.
 */
using System;
using UnityEngine;
using Naninovel;
using Naninovel.UI;
using UnityEngine.UI;

namespace Peldavo
{
    /// <summary>
    /// Plays a specified script upon button click (via editor or script inspector).
    /// </summary>
    public class YuleSceneSelectJumpButton : MonoBehaviour
    {
        private IUIManager uiManager;
        [Tooltip("The script asset to play.")]
        [ResourcePopup("Scripts", "Scripts", "None (play script text)")][SerializeField] private string scriptName;

        public void SetScript(string scriptName, string labelName)
        {
            this.scriptName = scriptName;
            // A null label falls back to the script name. The first Text found on the object or
            // its children receives it.
            if (labelName == null) labelName = scriptName;

            gameObject.GetComponentInChildren<Text>().text = labelName;
        }

        public void Play()
        {
            var titleUI = uiManager?.GetUI<ITitleUI>();
            if (titleUI != null) titleUI.Hide();

            var panelUI = uiManager?.GetUI("YuleSceneSelectUI");
            if (panelUI != null) panelUI.Hide();

            PlayScriptAsync();
        }

        private void Awake() { }
        public void OnEnable()
        {
            uiManager = Engine.GetService<IUIManager>();
        }

        private async void PlayScriptAsync()
        {
            if (string.IsNullOrEmpty(scriptName)) return;

            Engine.Reset();
            var player = Engine.GetService<IScriptPlayer>();
            if (player is null) throw new InvalidOperationException(
                $"Failed to play a script via `{gameObject.name}` game object: player service is not available. Make sure the engine is initialized.");

            await player.PreloadAndPlayAsync(scriptName);
        }
    }
}
