// Stand-in for Naninovel's engine services (UI, locale, text, camera, input, audio, unlockables, printers, resources), ObjectUtils.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Naninovel.UI;
using UnityEngine;

namespace Naninovel;

public interface IUIManager : IEngineService
{
    void AddUI(IManagedUI ui);
    T GetUI<T>() where T : class;
    IManagedUI GetUI(string name);
}

[InitializeAtRuntime]
public class UIManager : IUIManager
{
    private readonly List<IManagedUI> uis = new();

    public void AddUI(IManagedUI ui)
    {
        uis.Add(ui);
        ui.InitializeAsync().Forget();
    }

    public T GetUI<T>() where T : class => Live.OfType<T>().FirstOrDefault();

    public IManagedUI GetUI(string name) => Live.FirstOrDefault(ui => ui is Component c && c.gameObject.name == name);
    private IEnumerable<IManagedUI> Live => uis.Where(ui => !(ui is UnityEngine.Object o) || o != null);
}

public interface ILocalizationManager : IEngineService
{
    event Action<string> OnLocaleChanged;
    string SelectedLocale { get; }
    UniTask SelectLocaleAsync(string locale);
}

[InitializeAtRuntime]
public class LocalizationManager : ILocalizationManager
{
    public event Action<string> OnLocaleChanged;
    public string SelectedLocale { get; private set; } = HostSettings.Locale;

    public UniTask SelectLocaleAsync(string locale)
    {
        SelectedLocale = locale;
        OnLocaleChanged?.Invoke(locale);
        return UniTask.CompletedTask;
    }
}

public interface ITextManager : IEngineService
{
    string GetRecordValue(string key, string category);
}

// `key: value` lines of the text resource Naninovel/Text/<category> (or Naninovel/Localization/<locale>/Text/<category>).
[InitializeAtRuntime]
public class TextManager : ITextManager
{
    public string GetRecordValue(string key, string category)
    {
        var locale = Engine.GetService<ILocalizationManager>()?.SelectedLocale;
        var document = Resources.Load<TextAsset>($"Naninovel/Localization/{locale}/Text/{category}")
            ?? Resources.Load<TextAsset>("Naninovel/Text/" + category);
        foreach (var line in document?.text.Split('\n') ?? Array.Empty<string>())
        {
            var colon = line.IndexOf(':');
            if (colon > 0 && line.Substring(0, colon).Trim() == key) return line.Substring(colon + 1).Trim();
        }
        return null;
    }
}

public interface ICameraManager : IEngineService
{
    Camera Camera { get; }
}

[InitializeAtRuntime]
public class CameraManager : ICameraManager
{
    public Camera Camera { get; private set; }

    public UniTask InitializeServiceAsync()
    {
        var go = new GameObject("NaninovelCamera");
        Camera = go.AddComponent<Camera>();
        UnityEngine.Object.DontDestroyOnLoad(go);
        return UniTask.CompletedTask;
    }
}

public interface IInputManager : IEngineService
{
    bool ProcessInput { get; set; }
}

[InitializeAtRuntime]
public class InputManager : IInputManager
{
    /// <summary>
    /// The flag is only stored and nothing here reads input, so setting it false blocks nothing,
    /// unlike Naninovel, where it stops input handling.
    /// </summary>
    public bool ProcessInput { get; set; } = true;
}

public interface IAudioManager : IEngineService
{
    float SfxVolume { get; set; }
    string PlayingBgm { get; }
    void PlayBgm(string path);
    void StopBgm(string path = null);
}

[InitializeAtRuntime]
public class AudioManager : IAudioManager
{
    public float SfxVolume { get; set; } = HostSettings.SfxVolume;
    public string PlayingBgm { get; private set; }

    public void PlayBgm(string path)
    {
        // No audio plays here: the path is only recorded and logged, unlike Naninovel, which plays
        // the track.
        PlayingBgm = path;
        Debug.Log("Playing BGM " + path);
    }

    public void StopBgm(string path = null)
    {
        if (PlayingBgm == null || path != null && path != PlayingBgm) return;
        Debug.Log("Stopped BGM " + PlayingBgm);
        PlayingBgm = null;
    }

    public void ResetService() => StopBgm();
}

[Serializable]
internal class UnlockablesState
{
    public List<string> ids = new();
}

public interface IUnlockableManager : IEngineService
{
    bool ItemUnlocked(string itemId);
    void UnlockItem(string itemId);
}

// Unlocked items are kept in the global state.
[InitializeAtRuntime]
public class UnlockableManager : IUnlockableManager
{
    private static IStateManager State => Engine.GetService<IStateManager>();
    public bool ItemUnlocked(string itemId) => State.GlobalState.GetState<UnlockablesState>()?.ids.Contains(itemId) == true;

    public void UnlockItem(string itemId)
    {
        var unlocked = State.GlobalState.GetState<UnlockablesState>() ?? new UnlockablesState();
        if (!unlocked.ids.Contains(itemId)) unlocked.ids.Add(itemId);
        State.GlobalState.SetState(unlocked);
        State.SaveGlobalAsync().Forget();
        Debug.Log("Unlocked " + itemId);
    }
}

public interface ITextPrinterActor
{
    string Id { get; }
}

public class UITextPrinter : ITextPrinterActor
{
    public UITextPrinter(string id, UITextPrinterPanel printerPanel)
    {
        Id = id;
        PrinterPanel = printerPanel;
    }

    public string Id { get; }
    public UITextPrinterPanel PrinterPanel { get; }
}

public interface ITextPrinterManager : IEngineService
{
    UITextPrinter AddActor(string actorId, UITextPrinterPanel printerPanel);
    ITextPrinterActor GetActor(string actorId);
}

[InitializeAtRuntime]
public class TextPrinterManager : ITextPrinterManager
{
    private readonly Dictionary<string, ITextPrinterActor> actors = new();

    public UITextPrinter AddActor(string actorId, UITextPrinterPanel printerPanel)
    {
        var printer = new UITextPrinter(actorId, printerPanel);
        actors[actorId] = printer;
        return printer;
    }

    public ITextPrinterActor GetActor(string actorId) => actors.TryGetValue(actorId, out var actor) ? actor : null;
}

public interface IResourceProviderManager : IEngineService { }

[InitializeAtRuntime]
public class ResourceProviderManager : IResourceProviderManager { }

public interface IResourceLoader<T> where T : UnityEngine.Object
{
    UniTask<IReadOnlyCollection<string>> LocateAsync(string path = null);
    UniTask<T> LoadAsync(string path);
}

[Serializable]
public class ResourceLoaderConfiguration
{
    public string PathPrefix = string.Empty;

    /// <summary>
    /// The provider manager, localization manager and holdResources are ignored, so the loader
    /// never looks for locale-specific resources, unlike Naninovel's localizable loader.
    /// </summary>
    public IResourceLoader<T> CreateLocalizableFor<T>(IResourceProviderManager providerManager, ILocalizationManager localizationManager,
        bool holdResources = false) where T : UnityEngine.Object => new ResourceLoader<T>(PathPrefix);
}

public class ResourceLoader<T> : IResourceLoader<T> where T : UnityEngine.Object
{
    public ResourceLoader(string pathPrefix)
    {
        PathPrefix = pathPrefix;
    }

    public string PathPrefix { get; }

    // Paths relative to the prefix, without extension, of the files under UnityHost.ResourcesRoot/Naninovel/PathPrefix.
    public UniTask<IReadOnlyCollection<string>> LocateAsync(string path = null)
    {
        var root = Path.Combine(UnityHost.ResourcesRoot ?? "", "Naninovel", PathPrefix);
        var folder = Path.Combine(root, path ?? "");
        IReadOnlyCollection<string> paths = !Directory.Exists(folder) ? Array.Empty<string>()
            : Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
                .Select(f => Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/'))
                .OrderBy(p => p, StringComparer.Ordinal).ToList();
        return UniTask.FromResult(paths);
    }

    public UniTask<T> LoadAsync(string path) => UniTask.FromResult(Resources.Load<T>("Naninovel/" + PathPrefix + "/" + path));
}

public static class ObjectUtils
{
    public static bool AssertRequiredObjects(Component component, params UnityEngine.Object[] objects)
    {
        var missing = Enumerable.Range(0, objects.Length).Where(i => objects[i] == null).ToList();
        foreach (var i in missing)
            Debug.LogError($"{component.GetType().Name} on `{component.gameObject.name}` is missing required object #{i + 1}.");
        return missing.Count == 0;
    }
}
