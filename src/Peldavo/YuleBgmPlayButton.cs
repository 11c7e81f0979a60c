/*
 * A music room entry that keeps a track name and shows its title. Play runs a two-line Naninovel
 * script that stops the current music and starts Music/<track>, then reports the track to the
 * YuleBgmPanel above the button.
 */
using UnityEngine;
using UnityEngine.UI;
using Naninovel;
using Naninovel.UI;
using Naninovel.Commands;

using System;
using UnityEngine.Networking;

namespace Peldavo
{
    public class YuleBgmPlayButton : MonoBehaviour
    {
        public string bgmName;
        private IUIManager uiManager;

        public void SetBgmInfo(string bgmName, string labelName)
        {
            this.bgmName = bgmName;
            if(string.IsNullOrEmpty(labelName))
            {
                labelName = bgmName;
            }
            // The label goes to the first Text component found on this object or its children.
            this.gameObject.GetComponentInChildren<Text>().text = labelName;
        }

        public void Play()
        {
            this.PlayBgmAsync();
        }


        /// <summary>
        /// 이벤트 초기화
        /// </summary>
        public void OnEnable()
        {
            this.uiManager = Engine.GetService<IUIManager>();
        }



        /// <summary>
        /// BGM 재생 스크립트 실행 후 패널에 현재 곡 전달
        /// </summary>
        private async void PlayBgmAsync()
        {
            string bgmCommandTemplate = "@stopBgm\n@bgm Music/{bgmName}";
            // For "dfs_Joke", this gives "@stopBgm\n@bgm Music/dfs_Joke".
            string bgmCommand = bgmCommandTemplate.Replace("{bgmName}", this.bgmName);
            Debug.Log(bgmCommand);
            if (!string.IsNullOrWhiteSpace(bgmCommand))
            {
                var script = Script.FromScriptText(name: $"`{name}` generated script", scriptText: bgmCommand);
                var playlist = new ScriptPlaylist(script);
                await playlist.ExecuteAsync();
            }
            // The panel is found by walking up the parent objects, and the call goes by method
            // name, so the name must match SetCurrentPlayed.
            this.gameObject.GetComponentInParent<YuleBgmPanel>().SendMessage("SetCurrentPlayed", this.bgmName);
        }

    }
}
