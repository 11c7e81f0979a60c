/*
 * Pins the save-load menu to quick-load mode. The presentation mode getter always reports
 * QuickLoad, the setter ignores the value passed and applies QuickLoad, and the last load mode is
 * QuickLoad too.
 */
using Naninovel;
using Naninovel.UI;
using UnityEngine;

namespace Peldavo
{
    /// <summary>
    /// Implementation of save-load menu UI.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class YuleSaveLoadMenu : SaveLoadMenu
    {
        public override SaveLoadUIPresentationMode PresentationMode
        {
            get => SaveLoadUIPresentationMode.QuickLoad;
            set => SetPresentationMode(SaveLoadUIPresentationMode.QuickLoad);
        }

        public override SaveLoadUIPresentationMode GetLastLoadMode()
        {
            return SaveLoadUIPresentationMode.QuickLoad;
        }
    }
}
