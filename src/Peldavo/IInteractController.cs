/*
 * Base behaviour for clickable scene sprites. On hover it swaps in a hover sprite and plays a
 * sound, on exit it restores a copy of the original sprite, and on click it plays a click sound
 * through the AudioPlayer object. Hover and click respond only when both TripSingleton's
 * interactable flag and this object's isInteractive flag are set. The road controllers call these
 * handlers through base and add movement on top. IsAllowLevel answers whether a Level is listed
 * for the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Peldavo
{
    public class IInteractController : MonoBehaviour
    {
        public Sprite hoverSprite;
        protected bool isInSight = true;
        protected GameObject car;
        protected GameObject audioPlayer;
        protected Sprite baseSprite;
        public bool isInteractive = true;     //true=clickable
        public SpriteRenderer spriteRenderer;
        public string hoverSoundId;
        public string clickSoundId;

        public Level[] allowLevel;
        /// <summary>
        /// Built lazily from allowLevel on the first IsAllowLevel call, so duplicate entries
        /// collapse and lookups stay constant-time.
        /// </summary>
        private HashSet<Level> allowLevelSet;

        protected void Awake()
        {
            spriteRenderer = gameObject.GetComponentInChildren<SpriteRenderer>();
            // Keeps a copy of the starting sprite so OnMouseExit can swap it back after a hover
            // sprite has been shown.
            baseSprite = Sprite.Instantiate(spriteRenderer.sprite);
            car = GameObject.Find("car");
            audioPlayer = GameObject.Find("AudioPlayer");

            if (car == null)
                Debug.Log("GameObject [car] is null");
        }

        private void InitAllowLevel()
        {
            allowLevelSet = new HashSet<Level>();
            // A missing or empty allowLevel means every Level is allowed. The array is then
            // overwritten with all enum values so later readers see the expanded list.
            if (allowLevel == null || allowLevel.Length == 0)
            {
                Debug.Log("node allow level not found " + gameObject.name + " set all");
                // allow all 
                foreach (Level l in Enum.GetValues(typeof(Level)))
                {
                    allowLevelSet.Add(l);
                }

                allowLevel = new Level[allowLevelSet.Count];
                allowLevelSet.CopyTo(allowLevel);
                return;
            }

            foreach (var lv in allowLevel)
            {
                allowLevelSet.Add(lv);
            }
        }

        public bool IsAllowLevel(Level lv)
        {
            if (allowLevelSet == null)
            {
                InitAllowLevel();
            }

            return allowLevelSet.Contains(lv);
        }

        protected void Update()
        {
        }

        protected Sprite GetSpriteFromResource(string respath)
        {
            var sprite = Resources.Load<Sprite>(respath);
            if (sprite == null)
            {
                Debug.LogError("Sprite not found : " + respath);
            }

            return sprite;
        }

        protected void OnMouseDown()
        {
            // Clicks are ignored while TripSingleton marks the game as not interactable, a flag
            // that CloseUIButton sets back to true.
            if (!TripSingleton.Instance.isGameInteractable)
                return;

            if (!isInteractive)
            {
                return;
            }

            if (clickSoundId != null && audioPlayer != null)
            {
                // With DontRequireReceiver, a missing PlaySound handler on AudioPlayer is silently
                // ignored. The else branch covers a null sound id or a missing AudioPlayer.
                audioPlayer.SendMessage("PlaySound", clickSoundId, UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                print("click sound error");
            }
        }

        protected void OnMouseEnter()
        {
            if (!TripSingleton.Instance.isGameInteractable)
                return;

            if (!isInteractive)
            {
                return;
            }

            // The hover sound plays only when the sprite actually changes. Without a hoverSprite
            // there is no hover sound, and re-entering while already showing the hover sprite is
            // silent.
            if (hoverSprite != null && spriteRenderer.sprite != hoverSprite)
            {
                spriteRenderer.sprite = hoverSprite;

                if (hoverSoundId != null && audioPlayer != null)
                {
                    audioPlayer.SendMessage("PlaySound", hoverSoundId, UnityEngine.SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    print("sound error");
                }
            }
        }

        private protected void OnMouseExit()
        {
            // Unlike enter and click, exit does not check isGameInteractable, so the original
            // sprite is restored even while the game is locked.
            if (!isInteractive)
            {
                return;
            }

            if (baseSprite != null && spriteRenderer.sprite != baseSprite)
            {
                spriteRenderer.sprite = baseSprite;
            }
        }
    }
}
