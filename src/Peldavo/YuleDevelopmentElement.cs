/*
 * At start, the component shows its GameObject only when the engine's development console is
 * enabled and hides it otherwise. Calling AddVisibleCount ten times shows it anyway.
 */
using Naninovel;
using UnityEngine;

namespace Peldavo
{
    public class YuleDevelopmentElement : MonoBehaviour
    {
        public const int VISIBLE_COUNT_LIMIT = 10;
        private int cnt = 0;

        public void Start()
        {
            Debug.Log("Develop element : " + name);
                
            if (Engine.GetConfiguration<EngineConfiguration>().EnableDevelopmentConsole)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void AddVisibleCount()
        {
            // The counter is never reset, so every call past the limit keeps the object active.
            cnt++;
            Logger.Log(name + " add count : " + cnt);
            if (cnt >= VISIBLE_COUNT_LIMIT)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
