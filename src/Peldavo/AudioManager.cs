/*
 * Plays short UI and car sound effects by key on the AudioSource attached to the same GameObject.
 * Awake loads four clips from Resources into a key-to-clip map. PlaySound is private and is
 * reached by name through SendMessage; CarPlayer, for example, sends "road_click" to the
 * AudioPlayer object. Before each play it copies Naninovel's SFX volume onto the source, then
 * restarts the source with the requested clip.
 */
using System.Collections.Generic;
using UnityEngine;
using Naninovel;

namespace Peldavo
{
    public class AudioManager : MonoBehaviour
    {
        private AudioSource audio;
        /// <summary>
        /// Keys are the names passed to PlaySound. An entry can hold null when its resource failed
        /// to load, and Add would throw if the same key were registered twice.
        /// </summary>
        private Dictionary<string, AudioClip> audioMap = new Dictionary<string, AudioClip>();
        private IAudioManager audioManager;

        void Awake()
        {
            audio = this.gameObject.GetComponent<AudioSource>();


            audioMap.Add("spot_hover", GetAudioClipFromResource("Naninovel/Audio/Sfx/ui_menu_button_confirm_04"));
            audioMap.Add("spot_click", GetAudioClipFromResource("Naninovel/Audio/Sfx/ui_menu_button_confirm_16"));
            audioMap.Add("road_hover", GetAudioClipFromResource("Naninovel/Audio/Sfx/ui_menu_button_click_03"));
            audioMap.Add("road_click", GetAudioClipFromResource("Naninovel/Audio/Sfx/car_3_01"));
            Debug.Log("Sound Player inited");
        }

        AudioClip GetAudioClipFromResource(string respath)
        {
            // Resources.Load gives null for a missing path, and the as-cast also gives null for a
            // non-clip asset, so both cases log the error and store null.
            var ret = Resources.Load(respath) as AudioClip;
            if (ret == null)
            {
                Debug.LogError($"Res not found : {respath}");
            }
            return ret;
        }

        void OnEnable() {
            // FixVolume repeats this lookup whenever the service is still null, so a failed lookup
            // here is retried on the next sound.
            if (audioManager == null) {
                audioManager = Engine.GetService<IAudioManager>();
            }
        }

        void FixVolume()
        {
            if (audioManager == null)
            {
                audioManager = Engine.GetService<IAudioManager>();
            }


            if (audioManager != null && audio != null)
            {
                if (audio.volume != audioManager.SfxVolume)
                {
                    audio.volume = audioManager.SfxVolume;
                }

            }

        }

        void PlaySound(string clipName)
        {
            FixVolume();
            // A known key whose clip failed to load takes the same path as an unknown key and is
            // only printed.
            if (audioMap.ContainsKey(clipName) && audioMap[clipName] != null)
            {
                AudioClip clip = audioMap[clipName];

                audio.clip = clip;


                // Stopping first means a new request cuts off the current sound and starts the new
                // clip from its beginning.
                if (audio.isPlaying)
                {
                    audio.Stop();
                }
                    

                audio.Play();
                return;
            }

            print($"Audio Clip not found {clipName}");
        }
    }
}
