/*
 * Title-screen button that quick-loads the game state. It shows itself only while some game save
 * exists. It checks at Start and again whenever the slot manager reports a save or a deletion, and
 * it removes those handlers in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Naninovel;
using Naninovel.Commands;
using Naninovel.UI;
using TMPro;
namespace Peldavo {
    public class YuleTitleQLoadButton : ScriptableButton
    {
        private Naninovel.IStateManager stateManager;
        private Naninovel.IUIManager uiManager;
        protected override void Awake()
        {
            base.Awake();
            stateManager = Engine.GetService<Naninovel.IStateManager>();
            stateManager.GameSlotManager.OnSaved += ControlInteractability;
            stateManager.GameSlotManager.OnDeleted += ControlInteractability;
            uiManager = Engine.GetService<Naninovel.IUIManager>();
        }

        protected override void Start()
        {
            base.Start();
            // The handler ignores its slot id, so null is passed for the first check.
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

            // The title UI is hidden first when one is registered; the quick load then starts and
            // is not awaited.
            var titleUI = Naninovel.Engine.GetService<Naninovel.IUIManager>().GetUI<Naninovel.UI.ITitleUI>();
            if (titleUI == null)
            {
            }
            else
            {
                titleUI.Hide();
            }

            QLoadLast();
        }

        public async void QLoadLast()
        {
            await Engine.GetService<IStateManager>().QuickLoadAsync();
        }

        void ControlInteractability(string slotId)
        {
            // Deactivating the object leaves the event handlers attached, so a later save can
            // activate the button again.
            gameObject.SetActive(stateManager.AnyGameSaveExists);
        }
    }
}
