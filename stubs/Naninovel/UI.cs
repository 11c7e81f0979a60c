// Stand-in for Naninovel's UI bases and components (Naninovel.UI); lifecycle methods protected virtual for the game's overrides.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Naninovel.UI;

public interface IManagedUI
{
    event Action<bool> OnVisibilityChanged;
    bool Visible { get; }
    void Show();
    void Hide();
    UniTask ChangeVisibilityAsync(bool visible, float? duration = null, AsyncToken asyncToken = default);
    UniTask InitializeAsync();
}

public interface ITitleUI : IManagedUI { }

public interface ISettingsUI : IManagedUI { }

public interface ICGGalleryUI : IManagedUI { }

public enum SaveLoadUIPresentationMode
{
    QuickLoad,
    Load,
    Save
}

public interface ISaveLoadUI : IManagedUI
{
    SaveLoadUIPresentationMode PresentationMode { get; set; }
    SaveLoadUIPresentationMode GetLastLoadMode();
}

// A UI that stays an active object when hidden; visibility shows on its CanvasGroup (if any). Hidden on Awake.
public class CustomUI : MonoBehaviour, IManagedUI
{
    public event Action<bool> OnVisibilityChanged;

    public virtual bool Visible { get; private set; }

    public virtual UniTask InitializeAsync() => UniTask.CompletedTask;
    public virtual void Show() => ChangeVisibilityAsync(true).Forget();
    public virtual void Hide() => ChangeVisibilityAsync(false).Forget();

    /// <summary>
    /// Applies the change at once and ignores duration and asyncToken; Naninovel fades the
    /// CanvasGroup over the duration (or the UI's fade time) and lets the token cancel it.
    /// </summary>
    public virtual UniTask ChangeVisibilityAsync(bool visible, float? duration = null, AsyncToken asyncToken = default)
    {
        ApplyVisibility(visible);
        OnVisibilityChanged?.Invoke(visible);
        return UniTask.CompletedTask;
    }

    protected virtual void Awake() => ApplyVisibility(false);

    // Hooks for the game's UIs; the base has nothing to do here.
    protected virtual void OnEnable() { }

    protected virtual void OnDisable() { }

    protected virtual void Update() { }

    private void ApplyVisibility(bool visible)
    {
        Visible = visible;
        var group = GetComponent<CanvasGroup>();
        if (group == null) return;
        group.alpha = visible ? 1f : 0f;
        group.interactable = visible;
        group.blocksRaycasts = visible;
    }
}

public class TitleMenu : CustomUI, ITitleUI { }

public class SettingsMenu : CustomUI, ISettingsUI { }

public class SaveLoadMenu : CustomUI, ISaveLoadUI
{
    private SaveLoadUIPresentationMode presentationMode;
    private SaveLoadUIPresentationMode lastLoadMode = SaveLoadUIPresentationMode.QuickLoad;

    public virtual SaveLoadUIPresentationMode PresentationMode
    {
        get => presentationMode;
        set => SetPresentationMode(value);
    }

    public virtual SaveLoadUIPresentationMode GetLastLoadMode() => lastLoadMode;

    protected void SetPresentationMode(SaveLoadUIPresentationMode mode)
    {
        presentationMode = mode;
        if (mode != SaveLoadUIPresentationMode.Save) lastLoadMode = mode;
    }
}

// Runs OnButtonClick when its object's Button is clicked (while enabled).
public class ScriptableButton : MonoBehaviour
{
    public Button UIComponent { get; private set; }

    protected virtual void Awake() => UIComponent = GetComponent<Button>();

    protected virtual void Start() { }

    protected virtual void OnEnable()
    {
        if (UIComponent != null) UIComponent.onClick.AddListener(OnButtonClick);
    }

    protected virtual void OnDisable()
    {
        if (UIComponent != null) UIComponent.onClick.RemoveListener(OnButtonClick);
    }

    protected virtual void OnDestroy() { }

    protected virtual void OnButtonClick() => Debug.Log($"{name} clicked.");
}

// Runs OnValueChanged when its object's Dropdown changes value (while enabled).
public class ScriptableDropdown : MonoBehaviour
{
    public Dropdown UIComponent { get; private set; }

    protected virtual void Awake() => UIComponent = GetComponent<Dropdown>();

    protected virtual void OnEnable()
    {
        if (UIComponent != null) UIComponent.onValueChanged.AddListener(OnValueChanged);
    }

    protected virtual void OnDisable()
    {
        if (UIComponent != null) UIComponent.onValueChanged.RemoveListener(OnValueChanged);
    }

    protected virtual void OnValueChanged(int value) => Debug.Log($"{name} value {value}.");
}

public class ScriptableGridSlot : ScriptableButton { }

// Initialize(count) replaces the slots with count copies of SlotPrototype under SlotsContainer and binds each.
public abstract class ScriptableGrid<TSlot> : MonoBehaviour where TSlot : ScriptableGridSlot
{
    public TSlot SlotPrototype;
    public Transform SlotsContainer;
    protected List<TSlot> Slots { get; } = new();

    public virtual void Initialize(int itemsCount)
    {
        foreach (var slot in Slots.Where(s => s != null)) Destroy(slot.gameObject);
        Slots.Clear();
        for (int i = 0; i < itemsCount; i++)
        {
            var slot = Instantiate(SlotPrototype, SlotsContainer, false);
            slot.gameObject.SetActive(true);
            Slots.Add(slot);
            BindSlot(slot, i);
        }
    }

    protected abstract void BindSlot(TSlot slot, int itemIndex);
}

public class LabeledButton : Button
{
    private Text label;

    public Text Label
    {
        get => label != null ? label : GetComponentInChildren<Text>();
        set => label = value;
    }
}

public class ChatMessage : MonoBehaviour { }

public class UITextPrinterPanel : CustomUI { }

public class CGSlotData
{
    private readonly IResourceLoader<Texture2D> textureLoader;

    public CGSlotData(string id, IEnumerable<string> texturePaths, IResourceLoader<Texture2D> textureLoader)
    {
        Id = id;
        TexturePaths = texturePaths.ToList();
        this.textureLoader = textureLoader;
    }

    public string Id { get; }
    public IReadOnlyList<string> TexturePaths { get; }

    public UniTask<Texture2D> LoadTextureAsync(int index) => textureLoader.LoadAsync(TexturePaths[index]);
}

// Shows a CG slot: loads its textures and shows the first on the RawImage under the panel (if there is one).
public class CGViewerPanel : CustomUI
{
    public List<Texture2D> Textures { get; } = new();

    public virtual void Show(CGSlotData slotData) => ShowAsync(slotData).Forget();

    private async UniTask ShowAsync(CGSlotData slotData)
    {
        Textures.Clear();
        for (int i = 0; i < slotData.TexturePaths.Count; i++) Textures.Add(await slotData.LoadTextureAsync(i));
        var image = GetComponentInChildren<RawImage>();
        if (image != null) image.texture = Textures.FirstOrDefault();
        Debug.Log($"CG viewer shows {slotData.Id}: {string.Join(", ", slotData.TexturePaths)}");
        Show();
    }
}
