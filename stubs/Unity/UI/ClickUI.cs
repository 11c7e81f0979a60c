// Stand-in for the engine's UI click (EventSystem pointer click), part of UnityEngine.UnityHost for the start program.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class UnityHost
    {
        // Clicks a UI object as the EventSystem does: nothing under a CanvasGroup that blocks no raycasts is hit;
        // the click goes to the first object, from go up its parents, with an IPointerClickHandler, and each enabled
        // one there gets OnPointerClick (a Button invokes onClick when interactable). True when one took it.
        public static bool ClickUI(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts)
                {
                    return false;
                }
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool found = false, taken = false;
                foreach (MonoBehaviour c in t.GetComponents<MonoBehaviour>())
                {
                    if (c is IPointerClickHandler handler && c.isActiveAndEnabled)
                    {
                        found = true;
                        taken |= !(c is Selectable s) || s.IsInteractable();
                        handler.OnPointerClick(new PointerEventData());
                    }
                }
                if (found)
                {
                    return taken;
                }
            }
            return false;
        }
    }
}
