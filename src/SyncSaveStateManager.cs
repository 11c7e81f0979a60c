using Naninovel;
using Naninovel.UI;
using Naninovel.Commands;
using UnityEngine;

// Our custom state manager will not destroy the previous GameObject, this is important to sync save game.

[InitializeAtRuntime(int.MinValue, typeof(StateManager))]
[DontReset]
public class SyncSaveStateManager : StateManager{
    public SyncSaveStateManager (StateConfiguration config, EngineConfiguration engineConfig) : base(config, engineConfig) { }
    public void QuickSaveGame()
    {
        // Always targets quicksave slot 1 and overwrites whatever quicksave was stored there.
        var slotId = string.Format(Configuration.QuickSaveSlotMask, 1);
        SaveGame(slotId);
    }
}
