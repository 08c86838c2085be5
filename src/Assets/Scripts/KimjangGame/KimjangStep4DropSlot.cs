/*
 * Accepts a dropped KimjangStep4DragItem into an empty slot and notifies GameStep_4 when the item
 * came from outside any slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace KimjangGame
{
    public class KimjangStep4DropSlot : MonoBehaviour, IDropHandler
    {
        [SerializeField] private Transform dropParent;
        private GameStep_4 _step4;

        public void Configure(GameStep_4 step4)
        {
            _step4 = step4;
            // An unset drop parent falls back to this slot's own transform.
            if (dropParent == null)
                dropParent = transform;
        }

        public void OnDrop(PointerEventData eventData)
        {
            if (eventData == null || eventData.pointerDrag == null)
                return;

            KimjangStep4DragItem dragItem = eventData.pointerDrag.GetComponent<KimjangStep4DragItem>();
            if (dragItem == null)
                return;

            // An occupied slot refuses the drop, so the item goes back to its origin when the drag
            // ends.
            if (dropParent.childCount > 0)
                return;

            // Read before PlaceTo moves the item.
            bool sourceWasDropSlot = dragItem.IsOriginFromDropSlot();
            dragItem.PlaceTo(dropParent);
            // 소스 슬롯에서 "처음" 당겨서 놓았을 때만 카운트 (슬롯에서 다른 슬롯으로 옮길 때는 제외)
            if (!sourceWasDropSlot)
            {
                _step4?.NotifyItemPlacedInDropSlot();
            }
        }
    }
}
