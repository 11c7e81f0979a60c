/*
 * A gallery grid that stores a slot data list and the viewer panel. When the base ScriptableGrid
 * binds a slot, it hands that slot the data at the item's index along with the viewer.
 */
using System.Collections.Generic;
using Naninovel;
using Naninovel.UI;

namespace Peldavo
{
    public class YuleCGGalleryGrid : ScriptableGrid<YuleCGGalleryGridSlot>
    {
        protected virtual List<CGSlotData> SlotData { get; private set; }

        private CGViewerPanel viewerPanel;

        public void Initialize(CGViewerPanel viewerPanel, List<CGSlotData> slotData)
        {
            this.viewerPanel = viewerPanel;
            this.SlotData = slotData;
            // The item count equals the list length, so the indices passed to BindSlot stay within
            // SlotData.
            Initialize(slotData.Count);
        }

        protected void Initialize(int itemsCount)
        {
            base.Initialize(itemsCount);
        }

        protected override void BindSlot(YuleCGGalleryGridSlot slot, int itemIndex)
        {

            var data = SlotData[itemIndex];
            slot.Bind(data, viewerPanel);
        }

    }

}
