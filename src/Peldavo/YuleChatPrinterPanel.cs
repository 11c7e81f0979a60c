using Naninovel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Peldavo
{
    /// <summary>
    /// Panel of the "Chat" printer; receives the messages YuleChatCommand sends.
    /// </summary>
    public class YuleChatPrinterPanel : UITextPrinterPanel
    {
        [SerializeField] private ScrollRect scrollRect = default;

        public void SetKidoku()
        {
            var messages = GetComponentsInChildren<YuleChatMessage>();
            if (messages.Length > 0)
            {
                messages[messages.Length - 1].Kidoku.gameObject.SetActive(true);
            }
        }

        public void SetScrollUp()
        {
            scrollRect.verticalNormalizedPosition = 1;
        }

        public void SetScrollDown()
        {
            scrollRect.verticalNormalizedPosition = 0;
        }
    }
}
