using System.Collections;
using System.Collections.Generic;
using Naninovel;
using Naninovel.UI;
using UnityEngine;
//此版本用于需要同步的场景

public class AutoSaveGame : MonoBehaviour
{
    SyncSaveStateManager stateManager;
    ITitleUI titleUI;

    /// <summary>
    /// Runs once at startup with no scene object needed, so the saver exists in every build without
    /// being placed in a scene.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Initialize()
    {
        // Create an autoload instance of the saver behaviurs to capture application
        // quit signals and react accordingly.
        var go = new GameObject(nameof(AutoSaveGame));
        go.AddComponent<AutoSaveGame>();
        // Kept across scene loads so the quit signal is still caught after switching between
        // MainScene and TripScene.
        DontDestroyOnLoad(go);
    }

    IEnumerator Start()
    {
        while (!Engine.Initialized) yield return null;
        // In this sample we use global (engine-wide) quicksave feature.
        stateManager = Engine.GetService<SyncSaveStateManager>();
        titleUI = Engine.GetService<IUIManager>().GetUI<ITitleUI>();
    }

    private void OnApplicationQuit()
    {
        // Auto save with the quicksave when closing the game if the title UI is not visible.
        // Why not _saveStateOnApplicationQuit? Why create mannual SyncSaveStateManager? Because
        // SaveStateOnApplicationQuit method will start an async process, the current game object 
        // will Destroyed without waiting.  
        if(titleUI?.Visible != true)
        {
            // A null titleUI counts as not visible, so the save still runs; before Start finishes,
            // stateManager is null and nothing is saved.
            stateManager?.QuickSaveGame();
        }
    }
}
