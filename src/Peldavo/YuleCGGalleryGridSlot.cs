using Naninovel;
using Naninovel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Peldavo
{
    /// <summary>
    /// CG gallery grid slot: shows the first texture of its CG slot as the thumbnail and, clicked,
    /// opens that slot in the gallery's viewer.
    /// </summary>
    public class YuleCGGalleryGridSlot : ScriptableGridSlot
    {
        [SerializeField] private RawImage thumbnailImage = default;

        private CGSlotData slotData;
        private CGViewerPanel viewerPanel;

        public async void Bind(CGSlotData slotData, CGViewerPanel viewerPanel)
        {
            this.slotData = slotData;
            this.viewerPanel = viewerPanel;
            thumbnailImage.texture = await slotData.LoadTextureAsync(0);
        }

        protected override void OnButtonClick()
        {
            base.OnButtonClick();
            viewerPanel.Show(slotData);
        }
    }
}
