/*
 * Title-screen achievement button that shows a locked or unlocked image. When clicked on an
 * unlocked achievement, it pops a Naninovel toast with the achievement's description. The
 * description is the managed text record "Achv.Desc." plus the id after "achv/", in the
 * CustomVariables category; without that record the raw id is used. The toast runs as a one-line
 * generated script.
 */
using System;
using UnityEngine;
using System.Diagnostics.CodeAnalysis;
using Naninovel;
using Naninovel.UI;
using UnityEngine.UI;

namespace Peldavo {
    public class YuleUnlockableAchvButton : ScriptableButton
    {
        [Tooltip("Services to exclude from state reset when starting a new game.")]
        [SerializeField] private string[] excludeFromReset = Array.Empty<string>();

        [SerializeField] public string unlockableId = "achv/chapter01_complete";
        [SerializeField] public string scriptName = "_title2";
        private Naninovel.IUnlockableManager unlockableManager;
        private TitleMenu titleMenu;
        private IScriptPlayer scriptPlayer;
        private IStateManager stateManager;
        public ITextManager textManager;
        protected override void Awake()
        {
            base.Awake();

            scriptPlayer = Engine.GetService<IScriptPlayer>();
            titleMenu = GetComponentInParent<TitleMenu>();
            unlockableManager = Engine.GetService<IUnlockableManager>();
            stateManager = Engine.GetService<IStateManager>();
            textManager = Engine.GetService<ITextManager>(); 
        }

        protected override void Start()
        {
            base.Start();
        }

        public Sprite notAchvImg;
        public Sprite achvImg;
        /// <summary>
        /// Picks achvImg or notAchvImg for the Image on this GameObject from the unlocked state of
        /// unlockableId.
        /// </summary>
        public void InitButtonImages()
        {
            if (unlockableManager.ItemUnlocked(unlockableId))
            {
                gameObject.GetComponent<Image>().sprite = achvImg;
                return;
            }

            gameObject.GetComponent<Image>().sprite  = notAchvImg;
        }

        async private void PlayScriptAsync()
        {
            
            string toast = "@toast \"{arg}\"";
            // For "achv/chapter01_complete", the record key becomes
            // "Achv.Desc.chapter01_complete".
            string toastArg = unlockableId.Replace("achv/", "");
            string result = textManager?.GetRecordValue("Achv.Desc." + toastArg, "CustomVariables");
            // A missing record, or a null text manager, falls back to the unlockable id itself.
            if (result == null) {
                result = unlockableId;
            }

            if (!string.IsNullOrWhiteSpace(toast))
            {
                // An empty description leaves the {arg} placeholder in the toast text.
                string script = string.IsNullOrEmpty(result) ? toast : toast.Replace("{arg}", result);
                var generatedScript = Script.FromScriptText($"`{name}` generated script", script);
                var playlist = new ScriptPlaylist(generatedScript);
                // The await happens inside an async void method, so OnButtonClick returns before
                // the toast script finishes.
                await playlist.ExecuteAsync();
            }
        }



        protected override void OnButtonClick()
        {
            Debug.Log(unlockableId);

            // Locked achievements are only logged; nothing is shown to the player.
            if (unlockableManager.ItemUnlocked(unlockableId))
            {
                PlayScriptAsync();
            }
            else
            {
                Debug.Log(unlockableId + " is Locked");
            }
        }
    }
}
