using Naninovel;
using Naninovel.UI;
using UnityEngine;

namespace Peldavo
{
    /// <summary>
    /// Implementation of the title menu continue button.
    /// </summary>
    public class YuleTitleContinueButton : ScriptableButton
    {
        /// <summary>
        /// The continue button hides itself when no save exists and opens the save-load UI in its
        /// last load mode.
        /// </summary>
        private IStateManager stateManager;
        private IUIManager uiManager;

        protected override void Awake()
        {
            base.Awake();

            stateManager = Engine.GetService<IStateManager>();
            stateManager.GameSlotManager.OnSaved += ControlInteractability;
            stateManager.GameSlotManager.OnDeleted += ControlInteractability;
            uiManager = Engine.GetService<IUIManager>();
        }
        protected override void Start()
        {
            base.Start();
            // Do not show continue button when there are no saved games.
            ControlInteractability(null);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            stateManager.GameSlotManager.OnSaved -= ControlInteractability;
            stateManager.GameSlotManager.OnDeleted -= ControlInteractability;
        }

        protected override void OnButtonClick()
        {
            var saveLoadUI = uiManager.GetUI<ISaveLoadUI>();
            // Without a save-load UI, the click does nothing.
            if (saveLoadUI == null)
            {
                return;
            }

            var saveLoadDefaultMode = saveLoadUI.GetLastLoadMode();
            saveLoadUI.PresentationMode = saveLoadDefaultMode;
            saveLoadUI.Show();
        }

        /// <summary>
        /// slotId is ignored, and the whole object is deactivated rather than disabled. The save and
        /// delete handlers stay registered while it is inactive, so a later save shows it again.
        /// </summary>
        private void ControlInteractability(string slotId)
        {
            gameObject.SetActive(stateManager.AnyGameSaveExists);
        }
    }
}
