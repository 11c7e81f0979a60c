/*
 * Logs the selected locale once engine initialization has finished, or at once if it already has.
 * Init unsubscribes itself so it runs only once.
 */
using Naninovel;
using UnityEngine;

namespace Peldavo
{
    public class YuleInitialization : MonoBehaviour
    {
        private void Awake()
        {
            if (Engine.Initialized) Init();
            else Engine.OnInitializationFinished += Init;
        }

        private void Init()
        {
            Engine.OnInitializationFinished -= Init;
            var localeName = Engine.GetService<ILocalizationManager>()?.SelectedLocale;
            Debug.Log("Current locale : " + localeName);
        }
    }
}
