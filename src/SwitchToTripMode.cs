/*
 * A script command, aliased trippart, that moves from the novel part to trip mode. ExecuteAsync
 * checks for cancellation, starts LoadTrip without awaiting it and returns a completed task, so
 * the command finishes before the work does. LoadTrip may set the level, or play the next script
 * when the settings skip trip mode. Otherwise it stops the script, resets state except custom
 * variables, hides the camera and loads TripScene.
 */
using System;
using Naninovel;
using Naninovel.Commands;
using UnityEngine;
using UnityEngine.SceneManagement;
using Peldavo;

[CommandAlias("trippart")]
public class SwitchToTripMode: global::Naninovel.Command {

    public StringParameter LevelName;
    public StringParameter StartRoadId;
    public StringParameter nextScriptName;

    private async void LoadTrip()
    {
        
        var stateManager = Engine.GetService<IStateManager>();
        var inputManager = Engine.GetService<IInputManager>();
        var scriptPlayer = Engine.GetService<IScriptPlayer>();
        if (Assigned(LevelName))
        {
            UnityEngine.Debug.Log("Set Player Level : " + LevelName);
            var lastLevel = TripSingleton.Instance.GetLevel();
            // Parsing ignores case, so a name that differs from a Level member only in letter case
            // still matches; a name with no matching member makes Enum.Parse throw.
            var level = (Level)(Enum.Parse(typeof(Level), LevelName, true));
            if(lastLevel != level)
            {
                Debug.Log("Level changed "+lastLevel+" to "+level);
            }  
            TripSingleton.Instance.setLevelStartDateTime(level);
            TripSingleton.Instance.SetLevel(level);
            
        }
        
        //如果是跳到下一节，跳过trip
        if(Assigned(nextScriptName))
        {
            Debug.Log("next scenario "+nextScriptName);
            //避免无scenario的情况
            var settings = stateManager.SettingsState.GetState<Peldavo.GameSettingWrapper>();
            // The skip happens only when nextScriptName is set and the settings state exists with
            // skipTripMode true. In every other case, control falls through to the trip setup
            // below.
            if (settings != null && settings.skipTripMode)
            {
                await scriptPlayer.PreloadAndPlayAsync(nextScriptName);
                Debug.Log("Load complete " + nextScriptName);
                return;
            }
        }

        //进入RPG游戏
        UnityEngine.Debug.Log("to trip part...");

        inputManager.ProcessInput = false;
        scriptPlayer.Stop();

        // Reset all the game state except the custom variables.
        await stateManager.ResetStateAsync("ICustomVariableManager");

        Engine.GetService<ICameraManager>().Camera.enabled = false;

        TripSingleton.Instance.Wrapper.isInTripMode = true;
        TripSingleton.Instance.isGameInteractable = true;
        if (Assigned(StartRoadId))
        {
            TripSingleton.Instance.SetRoadId(StartRoadId);
        }
        
        SceneManager.LoadScene("TripScene");
    }

    public override UniTask ExecuteAsync(AsyncToken asyncToken = default)
    {
        Debug.Log("aaaa...");
        asyncToken.ThrowIfCanceled();
        LoadTrip();

        return UniTask.CompletedTask;
    }
}
