/*
 * Handles the flower-picking step: each flower button is wired to report clicks here, and every
 * click appends its type and whether it is withered. The icon slots are then redrawn from that
 * list. Initialize clears the picks and rewires the buttons, and must run before the step is
 * played. The step advances only once the required count is reached. Scores and withered counts
 * are then read from the list by GameOver and other callers.
 */
using System.Collections.Generic;
using Hwajeon;
using UnityEngine;
using UnityEngine.UI;

namespace HwajeonGame
{
    public class GameStep_1 : MonoBehaviour
    {
        /// <summary>
        /// Only entries that carry a Button are wired; other objects in the array are skipped.
        /// </summary>
        public GameObject[] flowerObjects;

        /// <summary>
        /// 런타임 선택 슬롯(아이콘/배경)에 표시할 스프라이트. 인덱스는 <see cref="HwajeonFlowerType"/>과 동일해야 합니다.
        /// </summary>
        public Sprite[] flowerIconSprites;

        /// <summary>
        /// Drives both the next-step gate and IsSelectionFull.
        /// </summary>
        [SerializeField]
        [Min(1)]
        private int requiredFlowerSelectionCount = 3;

        /// <summary>
        /// Serialized only for inspection; Initialize clears it at the start of each run.
        /// </summary>
        [SerializeField]
        [Tooltip("런타임 선택 결과(인스펙터에서 확인만 가능).")]
        private List<SelectedFlowerInfo> _selectedFlowers = new List<SelectedFlowerInfo>();

        [System.Serializable]
        private struct SelectedFlowerInfo
        {
            public HwajeonFlowerType flowerType;
            public bool isWithered;
        }

        [SerializeField]
        private Transform selectedFlowerIconContainer;

        /// <summary>
        /// The clear happens before the refresh so that every slot is drawn empty.
        /// </summary>
        public void Initialize()
        {
            _selectedFlowers.Clear();
            RefreshSelectedFlowerIcons();
            WireFlowerInputs();
        }

        private void WireFlowerInputs()
        {
            if (flowerObjects == null)
                return;

            for (int i = 0; i < flowerObjects.Length; i++)
            {
                if (flowerObjects[i] == null)
                    continue;

                GameObject go = flowerObjects[i];
                Button button = go.GetComponent<Button>();
                if (button == null)
                    continue;

                // Existing listeners are removed on each Initialize so that repeated runs do not
                // stack handlers; the click itself is routed through
                // HwajeonFlowerButtonInput.Configure.
                button.onClick.RemoveAllListeners();
                button.interactable = true;

                // Adds the input component when it is missing, so a plain Button in flowerObjects
                // still reports here.
                HwajeonFlowerButtonInput input = go.GetComponent<HwajeonFlowerButtonInput>();
                if (input == null)
                    input = go.AddComponent<HwajeonFlowerButtonInput>();
                input.Configure(this);
            }
        }

        public void OnFlowerClicked(HwajeonFlowerButtonInput input)
        {
            Debug.Log("OnFlowerClicked: " + input.flowerType);
            // Only the two _Withered types count as withered; every other type is stored as fresh.
            SelectedFlowerInfo info = new SelectedFlowerInfo
            {
                flowerType = input.flowerType,
                isWithered = input.flowerType == HwajeonFlowerType.Jindallae_Withered
                             || input.flowerType == HwajeonFlowerType.Gukhwa_Withered
            };
            // Appends without checking the required count here, so the same type can appear more
            // than once.
            _selectedFlowers.Add(info);
            RefreshSelectedFlowerIcons();
        }

        public void OnClickNextStep()
        {
            // Fewer picks than required shows an alert and keeps the player on this step.
            if (_selectedFlowers.Count < requiredFlowerSelectionCount)
            {
                GamePlay.instance.ShowAlert("꽃을 세 개 따주세요.");
                return;
            }

            GamePlay.instance.OnClickNextStep();
        }

        public bool IsSelectionFull()
        {
            return _selectedFlowers.Count >= requiredFlowerSelectionCount;
        }

        /// <summary>
        /// 꽃 3개 기준 점수: 시든 꽃 0개 → 30, 1개 → 20, 2개 이상 → 10.
        /// 꽃을 3개 미만만 선택한 채 넘어간 경우 미선택(0개) 시에는 0, 그 외에는 최소 10(미선택과 구분).
        /// </summary>
        public int GetScore()
        {
            // An empty selection scores 0, and a partial one scores 10.
            if (_selectedFlowers.Count <= 0)
                return 0;
            if (_selectedFlowers.Count < requiredFlowerSelectionCount)
                return 10;
            // With a full selection, 0 withered gives 30, 1 gives 20, and 2 or more give 10.
            int witheredCount = GetWitheredFlowerSelectionCount();
            return witheredCount switch
            {
                <= 0 => 30,
                1 => 20,
                _ => 10
            };
        }

        public int GetWitheredFlowerSelectionCount()
        {
            int count = 0;
            for (int i = 0; i < _selectedFlowers.Count; i++)
            {
                if (_selectedFlowers[i].isWithered)
                    count++;
            }
            return count;
        }

        public List<HwajeonFlowerType> GetSelectedFlowerTypes()
        {
            List<HwajeonFlowerType> result = new List<HwajeonFlowerType>(_selectedFlowers.Count);
            for (int i = 0; i < _selectedFlowers.Count; i++)
                result.Add(_selectedFlowers[i].flowerType);
            return result;
        }

        private void RefreshSelectedFlowerIcons()
        {
            if (selectedFlowerIconContainer == null)
                return;

            // The slots are driven by the container's children, not by the selection count. Every
            // slot is first reset to its empty background, and only the first N slots are then
            // filled.
            for (int i = 0; i < selectedFlowerIconContainer.childCount; i++)
            {
                Transform child = selectedFlowerIconContainer.GetChild(i);
                bool filled = i < _selectedFlowers.Count;
                child.gameObject.SetActive(true);
                child.GetComponent<Image>().enabled = true;
                child.Find("Selected").gameObject.SetActive(false);
                if (filled)
                    ApplyIconToSlot(child, _selectedFlowers[i]);
            }
        }

        /// <summary>슬롯 컨테이너 자식(예: 0,1,2) 중 <c>Selected</c> 자식에만 스프라이트 할당.</summary>
        private void ApplyIconToSlot(Transform slot, SelectedFlowerInfo info)
        {
            Image bg = slot.GetComponent<Image>();
            if (bg != null)
                bg.enabled = false;
            Transform selectedTransform = slot.Find("Selected");
            if (selectedTransform == null)
                return;

            selectedTransform.gameObject.SetActive(true);
            Image selectedImage = selectedTransform.GetComponent<Image>();
            if (selectedImage == null)
                return;

            // The enum value is used as the sprite index, so flowerIconSprites must follow the
            // enum order; an index out of range leaves the Selected image unchanged.
            int index = (int)info.flowerType;
            if (flowerIconSprites != null && index >= 0 && index < flowerIconSprites.Length)
            {
                selectedImage.sprite = flowerIconSprites[index];
                selectedImage.enabled = selectedImage.sprite != null;
                if (selectedImage.sprite != null)
                    selectedImage.SetNativeSize();
            }
        }
    }
}
