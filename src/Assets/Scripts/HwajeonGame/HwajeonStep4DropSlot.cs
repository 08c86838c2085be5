/*
 * A drop target for Step 4 flowers. It accepts a dragged flower item only when its drop parent is
 * empty and moves the item there. It reports to Step 4 only when the item came from outside the
 * slots, so moving a flower between slots does not add to the count.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace HwajeonGame
{
    public class HwajeonStep4DropSlot : MonoBehaviour, IDropHandler
    {
        [SerializeField] private Transform dropParent;

        private GameStep_4 _step4;

        public void Configure(GameStep_4 step4)
        {
            _step4 = step4;
            if (dropParent == null)
            {
                // Defaults to this transform, so a slot added at runtime by Step 4 holds flowers
                // under itself.
                dropParent = transform;
            }
        }

        public void OnDrop(PointerEventData eventData)
        {
            if (eventData == null || eventData.pointerDrag == null)
            {
                return;
            }

            HwajeonStep4FlowerDragItem dragItem = eventData.pointerDrag.GetComponent<HwajeonStep4FlowerDragItem>();
            if (dragItem == null)
            {
                return;
            }

            // An occupied slot refuses the drop, and the item's own end-drag returns it to where
            // it came from.
            if (dropParent.childCount > 0)
            {
                return;
            }

            // The origin is read before PlaceTo moves the item, because afterwards it would
            // describe the new slot.
            bool sourceWasDropSlot = dragItem.IsOriginFromDropSlot();
            dragItem.PlaceTo(dropParent);
            if (!sourceWasDropSlot)
            {
                _step4?.NotifyFlowerPlacedInDropSlot();
            }
        }
    }
}
