/*
 * Runs the first step, picking flowers and leaves. Initialize clears both selections and wires
 * every button item under flowerLeafContainer. Each click adds the item to the leaf list or the
 * flower list, up to three per list, disables that button and redraws the icon slots.
 * OnClickNextStep moves on only when both lists reach the required count. GetScore and
 * GetSelectedFlowerTypes report the selections.
 */
using System.Collections.Generic;
using Bongseonhwa;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;

namespace BongseonhwaGame
{
    public class GameStep_1 : MonoBehaviour
    {
        /// <summary>
        /// This caps each list in OnStep1ButtonClicked and limits how many icon slots per container
        /// are filled.
        /// </summary>
        public const int MaxSelectionsPerCategory = 3;

        /// <summary>
        /// This count is checked against both lists separately in OnClickNextStep and GetScore.
        /// </summary>
        [SerializeField, Min(1)] private int requiredFlowerSelectionCount = 3;

        [Tooltip("런타임 선택 결과(인스펙터에서 확인만 가능).")]
        [SerializeField]
        private List<SelectedFlowerInfo> _selectedFlowers = new List<SelectedFlowerInfo>();

        [SerializeField] private List<SelectedFlowerInfo> _selectedLeaves = new List<SelectedFlowerInfo>();

        [Tooltip("하위에 BongseonhwaStep1ButtonItem + Button이 배치된 루트")]
        public GameObject flowerLeafContainer;

        [SerializeField] private Transform selectedFlowerIconContainer;
        [SerializeField] private Transform selectedFlowerLeafContainer;

        public void Initialize()
        {
            _selectedFlowers.Clear();
            _selectedLeaves.Clear();
            WireFlowerInputs();
            RefreshAllSelectionIcons();
        }

        private void WireFlowerInputs()
        {
            var buttonItems = CollectButtonItems();
            if (buttonItems == null || buttonItems.Count == 0)
                return;

            for (int i = 0; i < buttonItems.Count; i++)
            {
                BongseonhwaStep1ButtonItem buttonItem = buttonItems[i];
                if (buttonItem == null)
                    continue;

                Button button = buttonItem.gameObject.GetComponent<Button>();
                if (button == null)
                    continue;

                // Removing old listeners keeps repeated Initialize calls from stacking handlers,
                // which would add one item per extra handler. Interactable is set back on for
                // buttons that earlier picks disabled.
                button.onClick.RemoveAllListeners();
                button.interactable = true;
                // buttonItem is declared inside the loop, so each lambda captures its own item.
                button.onClick.AddListener(() => OnStep1ButtonClicked(buttonItem));
            }
        }

        private List<BongseonhwaStep1ButtonItem> CollectButtonItems()
        {
            List<BongseonhwaStep1ButtonItem> list = new List<BongseonhwaStep1ButtonItem>();
            if (flowerLeafContainer != null)
                list.AddRange(flowerLeafContainer.GetComponentsInChildren<BongseonhwaStep1ButtonItem>(true));
            return list;
        }

        public void OnStep1ButtonClicked(BongseonhwaStep1ButtonItem buttonItem)
        {
            if (buttonItem == null) return;

            // Only Leaf goes to the leaf list; every other type counts as a flower.
            bool isLeaf = buttonItem.FlowerType == BongseonhwaFlowerType.Leaf;

            List<SelectedFlowerInfo> target = isLeaf ? _selectedLeaves : _selectedFlowers;

            // A click on a full category is ignored, and that button stays interactable.
            if (target.Count >= MaxSelectionsPerCategory)
                return;

            SelectedFlowerInfo info = new SelectedFlowerInfo
            {
                flowerType = buttonItem.FlowerType,
                iconSprite = buttonItem.iconSprite
            };

            target.Add(info);

            var button = buttonItem.GetComponent<Button>();
            // Disabling the clicked button stops the same item from being picked twice.
            if (button != null)
                button.interactable = false;

            Debug.Log($"OnStep1ButtonClicked: {buttonItem.FlowerType} -> {(isLeaf ? "leaf" : "flower")} slot {target.Count}");

            RefreshAllSelectionIcons();
        }

        public void OnFlowerClicked(BongseonhwaStep1ButtonItem buttonItem)
        {
            OnStep1ButtonClicked(buttonItem);
        }

        public void OnClickNextStep()
        {
            // Both lists must reach the count, so three flowers with two leaves still shows the
            // alert.
            if (_selectedFlowers.Count < requiredFlowerSelectionCount ||
                _selectedLeaves.Count < requiredFlowerSelectionCount)
            {
                GamePlay.instance.ShowAlert("꽃과 잎을 각각 세 개씩 선택해 주세요.");
                return;
            }

            GamePlay.instance.OnClickNextStep();
        }

        public bool IsSelectionFull()
        {
            return _selectedFlowers.Count >= MaxSelectionsPerCategory && _selectedLeaves.Count >= MaxSelectionsPerCategory;
        }

        public int GetScore()
        {
            // The score is 0 with nothing picked, 10 when either list is short, and 30 when both
            // reach the required count; for example, 2 flowers and 0 leaves give 10.
            int selected = _selectedFlowers.Count + _selectedLeaves.Count;

            if (selected <= 0)
                return 0;

            if (_selectedFlowers.Count < requiredFlowerSelectionCount ||
                _selectedLeaves.Count < requiredFlowerSelectionCount)
                return 10;

            return 30;
        }

        /// <summary>6단계 콤보 타이머 용: 꽃 티어로 A3(기본)을 반환.</summary>
        public (string tag, int score) GetFlowerTierForCombo()
        {
            return ("A3", 50);
        }

        public List<BongseonhwaFlowerType> GetSelectedFlowerTypes()
        {
            // Flowers come first and then leaves, each in click order.
            List<BongseonhwaFlowerType> list = new List<BongseonhwaFlowerType>(_selectedFlowers.Count + _selectedLeaves.Count);
            for (int i = 0; i < _selectedFlowers.Count; i++)
                list.Add(_selectedFlowers[i].flowerType);
            for (int i = 0; i < _selectedLeaves.Count; i++)
                list.Add(_selectedLeaves[i].flowerType);
            return list;
        }

        private void RefreshAllSelectionIcons()
        {
            RefreshCategoryIcons(selectedFlowerIconContainer, _selectedFlowers);
            RefreshCategoryIcons(selectedFlowerLeafContainer, _selectedLeaves);
        }

        private void RefreshCategoryIcons(Transform container, List<SelectedFlowerInfo> selections)
        {
            if (container == null)
                return;

            // Only the first three slots can take an icon. With five children, for example,
            // indexes 3 and 4 always stay empty.
            int capacity = Mathf.Min(MaxSelectionsPerCategory, container.childCount);
            for (int i = 0; i < container.childCount; i++)
            {
                Transform slot = container.GetChild(i);
                bool shouldFill = i < capacity && i < selections.Count;

                // Every slot is first reset to its empty look, so a slot that was filled earlier
                // is cleared before refilling.
                slot.gameObject.SetActive(true);

                var slotImage = slot.GetComponent<Image>();
                if (slotImage != null)
                    slotImage.enabled = true;

                var selectedTransform = slot.Find("Selected");
                if (selectedTransform != null)
                    selectedTransform.gameObject.SetActive(false);

                if (shouldFill)
                    ApplyIconToSlot(slot, selections[i]);
            }
        }

        private void ApplyIconToSlot(Transform slot, SelectedFlowerInfo info)
        {
            var slotImage = slot.GetComponent<Image>();
            // The slot's own image is hidden, and the slot must have a child named Selected, which
            // is shown instead.
            slotImage.enabled = false;

            var selectedTransform = slot.Find("Selected");

            selectedTransform.gameObject.SetActive(true);

            var selectedImage = selectedTransform.GetComponent<Image>();
            if (selectedImage == null)
                return;

            if (info.iconSprite != null)
            {
                selectedImage.sprite = info.iconSprite;
                selectedImage.enabled = true;
                // SetNativeSize sizes the image to the sprite's pixel dimensions.
                selectedImage.SetNativeSize();
            }
            else
            {
                // A pick without a sprite leaves the Selected child active but its image hidden.
                selectedImage.sprite = null;
                selectedImage.enabled = false;
            }
        }

        [System.Serializable]
        private struct SelectedFlowerInfo
        {
            public BongseonhwaFlowerType flowerType;
            public Sprite iconSprite;
        }
    }
}
