/*
 * Extends the chat message view with a stamp image loaded by name from Resources, and exposes a
 * Kidoku transform to other code.
 */
using UnityEngine;
using UnityEngine.UI;
using Naninovel;

namespace Peldavo
{
    [RequireComponent(typeof(CanvasGroup))]
    public class YuleChatMessage : Naninovel.UI.ChatMessage
    {
        [SerializeField] Image stampImage = default;
        [SerializeField] RectTransform kidoku = default;

        protected virtual Image StampImage => stampImage;
        public virtual RectTransform Kidoku => kidoku;

        /// <summary>
        /// For "smile" this loads "Avatars/smile". If that sprite is missing, the previous sprite
        /// stays, but the image is still shown.
        /// </summary>
        public void SetStamp(string sprite)
        {
            Debug.Log("Loading sprite ... " + sprite);

            var sp = GetSpriteFromResource("Avatars/" + sprite);
            Debug.Log(sp);
            if (sp != null)
            {
                stampImage.sprite = sp;
                Debug.Log("sprite changed");
            }
            stampImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// Logs an error and returns null when Resources holds no sprite at the path.
        /// </summary>
        protected Sprite GetSpriteFromResource(string respath)
        {
            Sprite sp = Resources.Load<Sprite>(respath);
            if (sp == null)
            {
                Debug.LogError("Sprite not found : " + respath);
            }
            return sp;
        }
    }
}
