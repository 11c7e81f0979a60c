/*
 * Button handler that opens a Google search for the text shown on the button. Search reads the
 * first Text component on this object or its children and URL-escapes it. It then runs a generated
 * one-line Naninovel @openURL script with that query.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Naninovel;
using Naninovel.Commands;
using Naninovel.UI;
using UnityEngine.UI;
using TMPro;

namespace Peldavo
{
    public class YuleWebSearchButton : MonoBehaviour
    {



        public void Search()
        {
            SearchAsync();
        }

        async private void SearchAsync()
        {

            var txtcompo = gameObject.GetComponentInChildren<Text>();
            var searchString = txtcompo?.text;

            // With no Text component or only blank text, the handler logs and does nothing.
            if (string.IsNullOrWhiteSpace(searchString))
            {
                Debug.Log("Tip text empty");
                return;
            }

            // EscapeURL encodes the text so that it fits inside both the query string and the
            // quoted command argument.
            string search = "@openURL \"https://www.google.com/search?q=" + UnityWebRequest.EscapeURL(searchString) + "\"";
            Debug.Log(search);




            if (!string.IsNullOrWhiteSpace(search))
            {
                var generatedScript = Script.FromScriptText($"`{name}` generated script", search);
                var playlist = new ScriptPlaylist(generatedScript);
                await playlist.ExecuteAsync();
            }


        }


    }
}
