/*
 * A script command, aliased novelpart, that leaves trip mode. It blocks trip interaction, hides
 * the MapArea object, loads MainScene and re-enables the engine camera. It then plays the named
 * script from the optional label, if one is given.
 */
using System;
using Naninovel;
using Naninovel.Commands;
using UnityEngine;
using UnityEngine.SceneManagement;
using Peldavo;

[CommandAlias("novelpart")]
public class SwitchToNovelMode: global::Naninovel.Command {

    public StringParameter ScriptName;
    public StringParameter Label;

    public override async UniTask ExecuteAsync(AsyncToken asyncToken = default)
    {
        Debug.Log("to novel part...");
        TripSingleton.Instance.isGameInteractable = false;
        GameObject.Find("MapArea").SetActive(false);
        
        SceneManager.LoadScene("MainScene");
        TripSingleton.Instance.Wrapper.isInTripMode = false;

        Engine.GetService<ICameraManager>().Camera.enabled = true;
        if (Assigned(ScriptName))
        {
            await Engine.GetService<IScriptPlayer>().PreloadAndPlayAsync(ScriptName, label: Label);
        }

        // Input is switched back on only after the optional script call has been awaited.
        Engine.GetService<IInputManager>().ProcessInput = true;
    }
}
