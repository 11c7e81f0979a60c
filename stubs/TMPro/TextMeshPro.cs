// Stand-in for TextMeshPro's TMP_Text and TextMeshProUGUI (TMPro), written for this game's calls.
namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
