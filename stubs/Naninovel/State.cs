// Stand-in for Naninovel's state manager, state maps, save slots and custom variables; all kept in UnityEngine.PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Naninovel;

// Objects kept by type: each as its type's full name -> JsonUtility JSON, so a stored map survives restarts.
public class StateMap
{
    internal Dictionary<string, string> Entries = new();
    public virtual void SetState<T>(T state) => Entries[typeof(T).FullName] = JsonUtility.ToJson(state);
    public T GetState<T>() => Entries.TryGetValue(typeof(T).FullName, out var json) ? JsonUtility.FromJson<T>(json) : default;
    internal string ToJson() => JsonSerializer.Serialize(Entries);

    internal static TMap FromJson<TMap>(string json) where TMap : StateMap, new() => new TMap
    {
        Entries = string.IsNullOrEmpty(json) ? new Dictionary<string, string>() : JsonSerializer.Deserialize<Dictionary<string, string>>(json)
    };
}

public class GameStateMap : StateMap { }

public class GlobalStateMap : StateMap { }

// Written to PlayerPrefs whenever a state is set.
public class SettingsStateMap : StateMap
{
    internal const string Key = "Naninovel.Settings";

    /// <summary>
    /// Writes the whole map to PlayerPrefs on every SetState; in Naninovel, setting a state only
    /// changes the map in memory, and settings are written when the state manager is asked to save
    /// them.
    /// </summary>
    public override void SetState<T>(T state)
    {
        base.SetState(state);
        PlayerPrefs.SetString(Key, ToJson());
        PlayerPrefs.Save();
    }
}

[Serializable]
internal class PlaybackState
{
    public string scriptName;
}

[Serializable]
internal class VariablesState
{
    public List<string> names = new();
    public List<string> values = new();
}

// The game save slots; the index lists the slot ids from the oldest save to the newest.
public class SaveSlotManager
{
    private const string IndexKey = "Naninovel.GameSlots", SlotKey = "Naninovel.GameSave.";
    public event Action<string> OnSaved;
    public event Action<string> OnDeleted;

    public List<string> SlotIds => PlayerPrefs.HasKey(IndexKey)
        ? JsonSerializer.Deserialize<List<string>>(PlayerPrefs.GetString(IndexKey)) : new List<string>();

    public bool AnySaveExists => SlotIds.Any(SaveExists);
    public bool SaveExists(string slotId) => PlayerPrefs.HasKey(SlotKey + slotId);

    public void Save(string slotId, GameStateMap state)
    {
        PlayerPrefs.SetString(SlotKey + slotId, state.ToJson());
        PlayerPrefs.SetString(IndexKey, JsonSerializer.Serialize(SlotIds.Where(id => id != slotId).Append(slotId).ToList()));
        PlayerPrefs.Save();
        OnSaved?.Invoke(slotId);
    }

    public GameStateMap Load(string slotId) =>
        SaveExists(slotId) ? StateMap.FromJson<GameStateMap>(PlayerPrefs.GetString(SlotKey + slotId)) : null;
}

public interface IStateManager : IEngineService
{
    StateConfiguration Configuration { get; }
    GlobalStateMap GlobalState { get; }
    SettingsStateMap SettingsState { get; }
    SaveSlotManager GameSlotManager { get; }
    bool AnyGameSaveExists { get; }
    void AddOnGameSerializeTask(Action<GameStateMap> task);
    void RemoveOnGameSerializeTask(Action<GameStateMap> task);
    void AddOnGameDeserializeTask(Func<GameStateMap, UniTask> task);
    void RemoveOnGameDeserializeTask(Func<GameStateMap, UniTask> task);
    UniTask<GameStateMap> LoadGameAsync(string slotId);
    UniTask<GameStateMap> QuickLoadAsync();
    UniTask SaveGlobalAsync();
    UniTask ResetStateAsync(params string[] exclude);
    UniTask ResetStateAsync(string[] exclude, Func<UniTask> onResetFinished);
}

[InitializeAtRuntime]
public class StateManager : IStateManager
{
    private const string GlobalKey = "Naninovel.GlobalState";
    private readonly List<Action<GameStateMap>> serializeTasks = new();
    private readonly List<Func<GameStateMap, UniTask>> deserializeTasks = new();

    public StateManager(StateConfiguration config, EngineConfiguration engineConfig)
    {
        Configuration = config;
    }

    public StateConfiguration Configuration { get; }
    public GlobalStateMap GlobalState { get; private set; } = new GlobalStateMap();
    public SettingsStateMap SettingsState { get; private set; } = new SettingsStateMap();
    public SaveSlotManager GameSlotManager { get; } = new SaveSlotManager();
    public bool AnyGameSaveExists => GameSlotManager.AnySaveExists;

    public UniTask InitializeServiceAsync()
    {
        GlobalState = StateMap.FromJson<GlobalStateMap>(PlayerPrefs.GetString(GlobalKey, null));
        SettingsState = StateMap.FromJson<SettingsStateMap>(PlayerPrefs.GetString(SettingsStateMap.Key, null));
        return UniTask.CompletedTask;
    }

    public void AddOnGameSerializeTask(Action<GameStateMap> task) => serializeTasks.Add(task);
    public void RemoveOnGameSerializeTask(Action<GameStateMap> task) => serializeTasks.Remove(task);
    public void AddOnGameDeserializeTask(Func<GameStateMap, UniTask> task) => deserializeTasks.Add(task);
    public void RemoveOnGameDeserializeTask(Func<GameStateMap, UniTask> task) => deserializeTasks.Remove(task);

    // Saves at once: the script played, the custom variables and what the serialize tasks add.
    public void SaveGame(string slotId)
    {
        var state = new GameStateMap();
        state.SetState(new PlaybackState { scriptName = Engine.GetService<IScriptPlayer>()?.PlayedScript?.Name });
        Engine.GetService<CustomVariableManager>()?.Serialize(state);
        foreach (var task in serializeTasks.ToList()) task(state);
        GameSlotManager.Save(slotId, state);
        Debug.Log($"Game saved to slot {slotId}.");
    }

    public async UniTask<GameStateMap> LoadGameAsync(string slotId)
    {
        var state = GameSlotManager.Load(slotId);
        if (state == null)
        {
            Debug.LogError($"No game save in slot {slotId}.");
            return null;
        }
        Debug.Log($"Loading game from slot {slotId}.");
        await ResetStateAsync();
        Engine.GetService<CustomVariableManager>()?.Deserialize(state);
        foreach (var task in deserializeTasks.ToList()) await task(state);
        var scriptName = state.GetState<PlaybackState>()?.scriptName;
        if (!string.IsNullOrEmpty(scriptName)) await Engine.GetService<IScriptPlayer>().PreloadAndPlayAsync(scriptName);
        return state;
    }

    public UniTask<GameStateMap> QuickLoadAsync()
    {
        var prefix = Configuration.QuickSaveSlotMask.Split("{0}")[0];
        var slotId = GameSlotManager.SlotIds.LastOrDefault(id => id.StartsWith(prefix) && GameSlotManager.SaveExists(id));
        if (slotId != null) return LoadGameAsync(slotId);
        Debug.LogWarning("No quicksave to load.");
        return UniTask.FromResult<GameStateMap>(null);
    }

    public UniTask SaveGlobalAsync()
    {
        PlayerPrefs.SetString(GlobalKey, GlobalState.ToJson());
        PlayerPrefs.Save();
        return UniTask.CompletedTask;
    }

    public UniTask ResetStateAsync(params string[] exclude) => ResetStateAsync(exclude, null);

    // Resets all services but the [DontReset] ones and those named (interface or class name) in exclude.
    public async UniTask ResetStateAsync(string[] exclude, Func<UniTask> onResetFinished)
    {
        exclude ??= Array.Empty<string>();
        foreach (var service in Engine.Services.ToList())
        {
            var type = service.GetType();
            if (!type.IsDefined(typeof(DontResetAttribute), true) && !exclude.Contains(type.Name)
                && !type.GetInterfaces().Any(i => exclude.Contains(i.Name)))
                service.ResetService();
        }
        if (onResetFinished != null) await onResetFinished();
    }
}

public interface ICustomVariableManager : IEngineService
{
    string GetVariableValue(string name);
    void SetVariableValue(string name, string value);
}

[InitializeAtRuntime]
public class CustomVariableManager : ICustomVariableManager
{
    private readonly Dictionary<string, string> variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public string GetVariableValue(string name) => variables.TryGetValue(name, out var value) ? value : null;
    public void SetVariableValue(string name, string value) => variables[name] = value;
    /// <summary>
    /// Clears every variable; in Naninovel, variables whose names start with g_ are global, kept in
    /// the global state and left alone by a reset, while here they are cleared and saved per game
    /// like the rest.
    /// </summary>
    public void ResetService() => variables.Clear();

    internal void Serialize(GameStateMap state) =>
        state.SetState(new VariablesState { names = variables.Keys.ToList(), values = variables.Values.ToList() });

    internal void Deserialize(GameStateMap state)
    {
        var saved = state.GetState<VariablesState>();
        for (int i = 0; saved != null && i < saved.names.Count; i++) variables[saved.names[i]] = saved.values[i];
    }
}
