/*
 * Maps each DressupCategory to one DressupLayerSlot found under a root, then places dragged parts
 * into the slot for their category. TryPlaceFromDrag finds the slot through TryGetSlot, which
 * rebuilds the map when it is empty. It can send the current occupant back to its palette, then
 * attaches the new part. After that it re-syncs the two ring slots against whatever sits in the
 * Accessory slot and notifies DressupGamePlay. ClearAllLayers sends every occupant home and
 * re-activates every slot object, undoing any ring hiding.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dressup
{
    /// <summary>인형 드롭 영역: 카테고리별 레이어 슬롯에 드레스업 파츠를 올립니다.</summary>
    public class DressupDollDropZone : MonoBehaviour
    {
        [Tooltip("비우면 이 오브젝트 하위에서 DressupLayerSlot을 모두 수집합니다.")]
        public Transform layerSlotsRoot;

        [Tooltip("같은 카테고리에 이미 올라간 파츠는 팔레트로 되돌린 뒤 교체됩니다.")]
        public bool replaceSameCategory = true;

        /// <summary>
        /// One slot per category; when several slots share a category, only the first one collected
        /// is kept.
        /// </summary>
        private readonly Dictionary<DressupCategory, DressupLayerSlot> _slotByCategory =
            new Dictionary<DressupCategory, DressupLayerSlot>();

        private void Awake()
        {
            RebuildLayerSlots();
        }

        public void RebuildLayerSlots()
        {
            _slotByCategory.Clear();

            // Inactive children are included so that ring slots hidden by SetSlotActive are still
            // found on a rebuild. Without this, a rebuild while the rings are hidden would drop
            // their categories from the map.
            DressupLayerSlot[] found = (layerSlotsRoot != null ? layerSlotsRoot : transform).GetComponentsInChildren<DressupLayerSlot>(true);
            for (int i = 0; i < found.Length; i++)
            {
                DressupLayerSlot slot = found[i];
                if (slot == null)
                {
                    continue;
                }

                // A duplicate category is logged and skipped, so the slot that comes first in
                // hierarchy order stays in use.
                if (_slotByCategory.ContainsKey(slot.category))
                {
                    Debug.LogWarning($"[Dressup] 중복 카테고리 슬롯: {slot.category} ({slot.name}). 첫 슬롯만 사용합니다.");
                    continue;
                }

                _slotByCategory[slot.category] = slot;
            }
        }

        public bool TryGetSlot(DressupCategory category, out DressupLayerSlot slot)
        {
            // An empty map triggers a rebuild, which covers calls made before Awake. A scene with
            // no slots at all rebuilds on every call.
            if (_slotByCategory.Count == 0)
            {
                RebuildLayerSlots();
            }

            return _slotByCategory.TryGetValue(category, out slot);
        }

        public bool TryPlaceFromDrag(DressupDraggableItem drag)
        {
            if (drag == null)
            {
                return false;
            }

            if (!TryGetSlot(drag.category, out DressupLayerSlot slot) || slot == null)
            {
                return false;
            }

            // Only ring categories may switch a hidden slot back on. For any other category, a
            // slot that is inactive in the hierarchy rejects the drop.
            bool isRingCategory =
                drag.category == DressupCategory.DoubleRing || drag.category == DressupCategory.Ring;
            if (!slot.gameObject.activeInHierarchy)
            {
                if (!isRingCategory)
                {
                    return false;
                }

                slot.gameObject.SetActive(true);
            }

            // The occupant is not sent home when it is the same item being dropped again, so
            // re-dropping a part onto its own slot keeps it in place.
            if (replaceSameCategory && slot.IsOccupied && slot.Occupant != null && slot.Occupant != drag)
            {
                slot.Occupant.ReturnToPaletteHome();
            }

            drag.AttachToLayerSlot(slot);

            // Runs after every placement because an Accessory placement can change whether the
            // ring slots should be visible.
            SyncRingSlotsForAccessoryBasket();

            if (DressupGamePlay.instance != null)
            {
                DressupGamePlay.instance.NotifyItemPlacedOnDoll(drag);
            }

            return true;
        }

        /// <summary>
        /// Compared for an exact match against the name of the Accessory occupant's GameObject.
        /// </summary>
        private const string AccessoryBasketPink = "바구니분홍";

        private string GetAccessoryOccupantObjectName()
        {
            if (!TryGetSlot(DressupCategory.Accessory, out DressupLayerSlot acc) || acc == null)
            {
                return null;
            }

            if (!acc.IsOccupied || acc.Occupant == null)
            {
                return null;
            }

            return acc.Occupant.gameObject.name;
        }

        public void SyncRingSlotsForAccessoryBasket()
        {
            string accName = GetAccessoryOccupantObjectName();
            // With no accessory the name is null, so the comparison is false and both ring slots
            // are shown.
            bool basketPink = accName == AccessoryBasketPink;
            if (basketPink)
            {
                SetSlotActive(DressupCategory.DoubleRing, false);
                SetSlotActive(DressupCategory.Ring, false);
            }
            else
            {
                SetSlotActive(DressupCategory.DoubleRing, true);
                SetSlotActive(DressupCategory.Ring, true);
            }
        }

        private void SetSlotActive(DressupCategory category, bool active)
        {
            if (!TryGetSlot(category, out DressupLayerSlot slot) || slot == null)
            {
                return;
            }

            slot.gameObject.SetActive(active);
        }

        /// <summary>모든 슬롯을 비운 뒤 슬롯 오브젝트를 다시 활성화</summary>
        public void ClearAllLayers()
        {
            if (_slotByCategory.Count == 0)
            {
                RebuildLayerSlots();
            }

            foreach (DressupLayerSlot slot in _slotByCategory.Values)
            {
                if (slot == null || !slot.IsOccupied || slot.Occupant == null)
                {
                    continue;
                }

                slot.Occupant.ReturnToPaletteHome();
            }

            // Ring slots may still be hidden by an earlier accessory, so every slot object is
            // switched back on after the occupants are returned.
            RestoreAllSlotObjectsActive();
        }

        private void RestoreAllSlotObjectsActive()
        {
            if (_slotByCategory.Count == 0)
            {
                RebuildLayerSlots();
            }

            foreach (KeyValuePair<DressupCategory, DressupLayerSlot> kv in _slotByCategory)
            {
                if (kv.Value == null)
                {
                    continue;
                }

                kv.Value.gameObject.SetActive(true);
            }
        }

        /// <summary>슬롯에 파츠가 올라간 고유 카테고리 개수</summary>
        public int CountOccupiedCategories()
        {
            // Does not rebuild the map, so it returns 0 before the slots are collected. A slot
            // counts when IsOccupied is true, even if its Occupant is null.
            int count = 0;
            foreach (KeyValuePair<DressupCategory, DressupLayerSlot> kv in _slotByCategory)
            {
                if (kv.Value != null && kv.Value.IsOccupied)
                {
                    count++;
                }
            }

            return count;
        }

        public void GetOccupiedItems(List<DressupDraggableItem> results)
        {
            if (results == null)
            {
                return;
            }

            // The caller's list is reused and cleared first; items come out in dictionary
            // enumeration order.
            results.Clear();
            foreach (KeyValuePair<DressupCategory, DressupLayerSlot> kv in _slotByCategory)
            {
                DressupLayerSlot slot = kv.Value;
                if (slot == null || !slot.IsOccupied || slot.Occupant == null)
                {
                    continue;
                }

                results.Add(slot.Occupant);
            }
        }
    }
}
