// Stand-in for Unity's UI components (UnityEngine.UI): Graphic, Image, RawImage, Text, Selectable, Button, InputField, ScrollRect, Dropdown, LayoutRebuilder.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        // Interactable unless switched off here or by an enabled CanvasGroup on this object or a parent.
        public virtual bool IsInteractable()
        {
            for (Transform t = transform; interactable && t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
            }
            return interactable;
        }

        // As Unity, listeners added at run time are not copied: a copy made by Instantiate gets a new event.
        protected static T Own<T>(ref T ev, ref int owner, Object self) where T : new()
        {
            if (owner != self.GetInstanceID())
            {
                ev = new T();
                owner = self.GetInstanceID();
            }
            return ev;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent clicked;
        private int clickedOwner;

        public ButtonClickedEvent onClick => Own(ref clicked, ref clickedOwner, this);

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string value = "";
        private OnChangeEvent changed;
        private int changedOwner;

        public OnChangeEvent onValueChanged => Own(ref changed, ref changedOwner, this);

        // A new text fires onValueChanged with it.
        public string text
        {
            get => value;
            set
            {
                string next = value ?? "";
                if (next != this.value)
                {
                    this.value = next;
                    onValueChanged.Invoke(next);
                }
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }

        // 0 is the bottom, 1 the top.
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int shown;
        private DropdownEvent changed;
        private int changedOwner;

        public Text captionText { get; set; }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged => Own(ref changed, ref changedOwner, this);

        // As Unity: clamped to the options; a new value is shown and fires onValueChanged.
        public int value
        {
            get => shown;
            set
            {
                int next = System.Math.Clamp(value, 0, System.Math.Max(options.Count - 1, 0));
                if (next == shown || options.Count == 0)
                {
                    return;
                }
                shown = next;
                RefreshShownValue();
                onValueChanged.Invoke(shown);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            shown = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string text in texts)
            {
                options.Add(new OptionData(text));
            }
            RefreshShownValue();
        }

        // The caption shows the text of the selected option.
        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = shown < options.Count ? options[shown].text : "";
            }
        }
    }

    public static class LayoutRebuilder
    {
        // As a vertical layout group with a content size fitter: active children stacked from the top, the root as tall as they are.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            float y = 0f;
            for (int i = 0; i < layoutRoot.childCount; i++)
            {
                if (layoutRoot.GetChild(i) is RectTransform child && child.gameObject.activeSelf)
                {
                    child.anchoredPosition = new Vector2(child.anchoredPosition.x, -y - child.sizeDelta.y / 2f);
                    y += child.sizeDelta.y;
                }
            }
            layoutRoot.sizeDelta = new Vector2(layoutRoot.sizeDelta.x, y);
        }
    }
}
