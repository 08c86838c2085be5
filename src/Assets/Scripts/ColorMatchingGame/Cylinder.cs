/*
 * Holds one column of item slots for the color matching board and reports whether its filled slots
 * all share one item type. Initialize must run before the other methods, because it rebuilds the
 * slots list from ItemSlot components already placed under slotContainer and gives each one its
 * index and this cylinder. CheckMatch and GetItemType then read that list. The container's Image
 * serves both as a background that starts hidden and as the drop target highlight switched by
 * SetDropTargetHighlight.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMatchingGame
{
    public class Cylinder : MonoBehaviour
    {
        [Header("Slot Settings")]
        [Tooltip("더 이상 사용하지 않음. 하이라키에 배치된 자식 슬롯을 사용합니다.")]
        public GameObject slotPrefab;
        public Transform slotContainer;

        /// <summary>
        /// Filled only by Initialize, in slotContainer hierarchy order, so a slot's position in the
        /// list equals the index it was given.
        /// </summary>
        public List<ItemSlot> slots;
        private int cylinderIndex;

        void Awake()
        {
            slots = new List<ItemSlot>();
        }

        /// <summary>
        /// 슬롯 컨테이너 하위 ItemSlot 컴포넌트를 인덱스 순서대로 재사용합니다.
        /// 이미 배치된 슬롯이 요청한 슬롯 수보다 많으면 초과분은 비활성화합니다.
        /// </summary>
        public void Initialize(int slotCount, int index)
        {
            cylinderIndex = index;
            // Clearing first lets Initialize run again for a new round without keeping slots from
            // the previous layout.
            slots.Clear();

            if (slotContainer != null)
            {
                // 컨테이너 배경 이미지는 비활성화합니다.
                Image containerBg = slotContainer.GetComponent<Image>();
                if (containerBg != null)
                {
                    // The same Image is what SetDropTargetHighlight later turns on and off.
                    containerBg.enabled = false;
                }

                // includeInactive: 씬에서 비활성 상태로 둔 슬롯도 검색합니다.
                ItemSlot[] placedSlots = slotContainer.GetComponentsInChildren<ItemSlot>(true);
                // Placed slots beyond slotCount are hidden, and a shortfall is not made up: with
                // slotCount 5 and 3 placed slots, only 3 slots become active.
                int activeCount = Mathf.Min(slotCount, placedSlots.Length);

                for (int i = 0; i < placedSlots.Length; i++)
                {
                    if (i < activeCount)
                    {
                        placedSlots[i].gameObject.SetActive(true);
                        placedSlots[i].Initialize(i, this);
                        slots.Add(placedSlots[i]);
                    }
                    else
                    {
                        placedSlots[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        public bool CheckMatch()
        {
            if (slots == null || slots.Count == 0)
                return false;

            // Empty slots are skipped, so the first filled slot sets the type that the others must
            // match.
            ItemType? firstType = null;
            foreach (var slot in slots)
            {
                if (!slot.IsEmpty())
                {
                    firstType = slot.itemType;
                    break;
                }
            }

            // When every slot is empty there is no match, so an empty cylinder does not count as
            // complete.
            if (!firstType.HasValue)
                return false;

            // Example: A, empty, A passes; A, empty, B fails at the third slot.
            foreach (var slot in slots)
            {
                if (!slot.IsEmpty() && slot.itemType != firstType.Value)
                    return false;
            }

            return true;
        }

        // 현재 실린더의 아이템 타입 반환 (채워진 슬롯이 모두 같은 타입일 때만)
        public ItemType? GetItemType()
        {
            if (CheckMatch())
            {
                // CheckMatch returning true guarantees at least one filled slot, so Find does not
                // return null here.
                return slots.Find(slot => !slot.IsEmpty()).itemType;
            }
            return null;
        }

        // 특정 슬롯에 아이템 설정 (초기화용)
        public void SetItemAtSlot(int slotIndex, ItemType itemType)
        {
            // Out-of-range indexes are ignored rather than throwing.
            if (slotIndex >= 0 && slotIndex < slots.Count)
            {
                slots[slotIndex].SetItem(itemType);
            }
        }

        // 슬롯 리스트 반환
        public List<ItemSlot> GetSlots()
        {
            // Returns the live list itself, so a caller that changes it changes this cylinder's
            // slots.
            return slots;
        }

        private void ClearSlots()
        {
            // Destroy 대신 숨김 처리하여 씬에 배치된 슬롯을 재사용합니다.
            if (slotContainer != null)
            {
                ItemSlot[] placedSlots = slotContainer.GetComponentsInChildren<ItemSlot>(true);
                for (int i = 0; i < placedSlots.Length; i++)
                {
                    if (placedSlots[i] != null)
                    {
                        placedSlots[i].gameObject.SetActive(false);
                    }
                }
            }

            slots.Clear();
        }

        public int GetCylinderIndex()
        {
            return cylinderIndex;
        }

        public void SetDropTargetHighlight(bool enable)
        {
            if (slotContainer == null)
            {
                return;
            }

            Image containerBg = slotContainer.GetComponent<Image>();
            if (containerBg != null)
            {
                containerBg.enabled = enable;
            }
        }
    }
}
