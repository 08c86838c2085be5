/*
 * Fills a fixed set of JangbogiPlacedIngredient slots, collected under slotsRoot, with dragged
 * ingredients. Each drop goes into the first empty slot, and a drop is refused if its trimmed id
 * is already in the basket. A trimmed-id lookup supplies the small and large icon sprites for each
 * ingredient. A drop that takes the last free slot notifies the game manager's gamePlay.
 * CountMultisetMatches scores the basket against a mission's required id list, counting each
 * required copy at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jangbogi
{
    /// <summary>
    /// 미니게임용 장바구니. 드롭 성공 시 첫 빈 슬롯에 재료를 채웁니다.
    /// </summary>
    public class JangbogiShoppingBasket : MonoBehaviour
    {
        [Serializable]
        public class BasketIngredientIconBinding
        {
            [Tooltip("진열대 재료와 동일한 ingredientId")]
            public string ingredientId;
            [Tooltip("소형 장바구니 슬롯 아이콘")]
            public Sprite basketIconNormal;
            [Tooltip("큰 아이콘 (슬롯의 largeIconImage에 적용)")]
            public Sprite basketIconLarge;
        }

        [Tooltip("드롭 시 ingredientId로 소형·대형 스프라이트를 찾습니다.")]
        public BasketIngredientIconBinding[] ingredientIconBindings = Array.Empty<BasketIngredientIconBinding>();

        [Tooltip("슬롯 루트. 이하 계층 순으로 발견된 JangbogiPlacedIngredient가 slots[0]… 순서로 채워집니다.")]
        public RectTransform slotsRoot;

        /// <summary>
        /// Kept in hierarchy order from GetComponentsInChildren, so index 0 is the first slot to be
        /// filled.
        /// </summary>
        private List<JangbogiPlacedIngredient> slots = new List<JangbogiPlacedIngredient>();
        /// <summary>
        /// Built lazily: null until Awake or the first icon lookup.
        /// </summary>
        private Dictionary<string, BasketIngredientIconBinding> _iconBindingById;

        /// <summary>
        /// Also true when there are no slots or every entry is null, since no empty slot can be
        /// found.
        /// </summary>
        public bool IsFull => FindFirstEmptySlotIndex() < 0;

        private void Awake()
        {
            RebuildIngredientIconBindings();
            RebuildSlotsList();
        }

        public void RebuildSlotsList()
        {
            if (slotsRoot == null)
            {
                slots.Clear();
                return;
            }

            slots = slotsRoot.GetComponentsInChildren<JangbogiPlacedIngredient>(true).ToList();
        }

        public void RebuildIngredientIconBindings()
        {
            // Ordinal comparison, so ids are case-sensitive; keys are stored trimmed.
            _iconBindingById = new Dictionary<string, BasketIngredientIconBinding>(StringComparer.Ordinal);
            if (ingredientIconBindings == null)
            {
                return;
            }

            for (int i = 0; i < ingredientIconBindings.Length; i++)
            {
                BasketIngredientIconBinding b = ingredientIconBindings[i];
                if (b == null || string.IsNullOrWhiteSpace(b.ingredientId))
                {
                    continue;
                }

                // A later binding with the same trimmed id overwrites an earlier one.
                _iconBindingById[b.ingredientId.Trim()] = b;
            }
        }

        public bool TryGetBasketIconNormalSprite(string ingredientId, out Sprite sprite)
        {
            sprite = null;
            if (string.IsNullOrWhiteSpace(ingredientId))
            {
                return false;
            }

            if (_iconBindingById == null)
            {
                RebuildIngredientIconBindings();
            }

            // The query id is trimmed to match the stored keys. A binding that exists but has no
            // normal sprite still returns false.
            if (!_iconBindingById.TryGetValue(ingredientId.Trim(), out BasketIngredientIconBinding b) || b == null ||
                b.basketIconNormal == null)
            {
                return false;
            }

            sprite = b.basketIconNormal;
            return true;
        }

        public bool TryGetBasketIconLargeSprite(string ingredientId, out Sprite sprite)
        {
            sprite = null;
            if (string.IsNullOrWhiteSpace(ingredientId))
            {
                return false;
            }

            if (_iconBindingById == null)
            {
                RebuildIngredientIconBindings();
            }

            // Same lookup as the normal icon; only the large sprite field is checked.
            if (!_iconBindingById.TryGetValue(ingredientId.Trim(), out BasketIngredientIconBinding b) || b == null ||
                b.basketIconLarge == null)
            {
                return false;
            }

            sprite = b.basketIconLarge;
            return true;
        }

        /// <summary>점유된 슬롯만 슬롯 순서대로 채움</summary>
        public void GetOccupiedPlacedInSlotOrder(List<JangbogiPlacedIngredient> results)
        {
            if (results == null)
            {
                return;
            }

            results.Clear();
            if (slots == null || slots.Count == 0)
            {
                return;
            }

            for (int i = 0; i < slots.Count; i++)
            {
                JangbogiPlacedIngredient placed = slots[i];
                if (placed != null && placed.IsOccupied)
                {
                    results.Add(placed);
                }
            }
        }

        public void Clear()
        {
            if (slots == null || slots.Count == 0)
            {
                return;
            }

            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i] != null)
                {
                    slots[i].ClearSlot();
                }
            }
        }

        public bool TryPlaceFromDrag(JangbogiDraggableIngredient drag)
        {
            if (drag == null || slotsRoot == null || slots == null || slots.Count == 0)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(drag.ingredientId))
            {
                return false;
            }

            string dragId = drag.ingredientId.Trim();
            // Each ingredient id may appear at most once in the basket, so dropping the same id
            // again is rejected.
            if (ContainsOccupiedIngredientId(dragId))
            {
                return false;
            }

            int index = FindFirstEmptySlotIndex();
            if (index < 0)
            {
                return false;
            }

            JangbogiPlacedIngredient slot = GetPlacedAt(index);
            if (slot == null)
            {
                return false;
            }

            if (slot.IsOccupied)
            {
                return false;
            }

            slot.FillFromDrag(drag);

            // IsFull is checked after the fill, so the notification fires on the drop that takes
            // the last slot; with five slots, that is the fifth accepted drop.
            if (IsFull && JangbogiGameManager.instance != null && JangbogiGameManager.instance.gamePlay != null)
            {
                JangbogiGameManager.instance.gamePlay.NotifyBasketFull();
            }

            return true;
        }

        public bool ContainsOccupiedIngredientId(string ingredientId)
        {
            if (string.IsNullOrWhiteSpace(ingredientId) || slots == null || slots.Count == 0)
            {
                return false;
            }

            string target = ingredientId.Trim();
            for (int i = 0; i < slots.Count; i++)
            {
                JangbogiPlacedIngredient slot = slots[i];
                if (slot == null || !slot.IsOccupied)
                {
                    continue;
                }

                // Only the incoming id is trimmed; the id stored in the slot is compared exactly
                // as it is.
                if (string.Equals(slot.ingredientId, target, StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        private JangbogiPlacedIngredient GetPlacedAt(int index)
        {
            if (slots == null || index < 0 || index >= slots.Count)
            {
                return null;
            }

            return slots[index];
        }

        private int FindFirstEmptySlotIndex()
        {
            if (slots == null || slots.Count == 0)
            {
                return -1;
            }

            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i] != null && !slots[i].IsOccupied)
                {
                    return i;
                }
            }

            return -1;
        }

        private string GetIdAtSlot(int index)
        {
            JangbogiPlacedIngredient slot = GetPlacedAt(index);
            if (slot == null || !slot.IsOccupied)
            {
                return null;
            }

            return slot.ingredientId;
        }

        /// <summary>슬롯에 담긴 재료로 미션과 맞는지(세트 일치) 개수.</summary>
        public int CountMultisetMatches(JangbogiMissionConfig mission)
        {
            // A null mission, or a basket with no slots, scores 0.
            if (mission == null || slots == null || slots.Count == 0)
            {
                return 0;
            }

            List<string> pool = mission.BuildRequiredIdPool();
            int matches = 0;
            for (int b = 0; b < slots.Count; b++)
            {
                string id = GetIdAtSlot(b);
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                // Each match removes one entry from the pool, so every required copy counts at
                // most once. For example, pool {apple, apple, egg} against basket {apple, egg,
                // milk}: apple matches and removes one apple, egg matches, milk misses, giving 2.
                int idx = pool.IndexOf(id.Trim());
                if (idx >= 0)
                {
                    matches++;
                    pool.RemoveAt(idx);
                }
            }

            return matches;
        }
    }
}
