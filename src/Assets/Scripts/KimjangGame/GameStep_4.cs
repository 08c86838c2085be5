/*
 * Lets the player pick four ingredients from a grid of buttons: two from the top row (indices 0 to
 * 4) and two from the bottom row (5 to 9). The picks are shown in slot images. Initialize fills
 * each button's image and label from ingredientResources and binds its click to OnClickIngredient.
 * Each accepted pick appends the label to cookedIngredients, fills the next slot, and updates the
 * per-row counters and the highlight marks. OnClickNextStep checks the total, the row split and
 * one required name before asking GamePlay to advance; OnClickClearSelectedIngredient wipes all
 * picks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace KimjangGame
{
    public class GameStep_4 : MonoBehaviour
    {
        /// <summary>
        /// These constants encode the selection rules: a button index of 0 to 4 belongs to the
        /// first row and 5 to 9 to the second, and each row supplies exactly two of the four picks.
        /// </summary>
        private const int RequiredTotalSelections = 4;
        private const int PerGroupSelectionLimit = 2;
        private const int FirstGroupEndInclusive = 4;
        private const int SecondGroupStartInclusive = 5;
        private const int SecondGroupEndInclusive = 9;

        [System.Serializable]
        public class IngredientResource
        {
            public string name;
            public Texture image;
            public Texture selectedImage;
        }

        public Transform ingredientButtonParent;
        public Transform selectedIngredientParent;
        public List<IngredientResource> ingredientResources;
        /// <summary>
        /// Names of the picked ingredients in pick order; the position of a name is also the index
        /// of the slot child that shows it. Initialize creates this list, so it must run before
        /// OnClickNextStep reads it.
        /// </summary>
        public List<string> cookedIngredients;
        public Transform decorationParent;

        [SerializeField]
        [Tooltip("다음 스텝으로 가기 전 반드시 선택해야 하는 재료명. 비어 있으면 검사 안 함. ingredientResources[].name과 정확히 같아야 합니다.")]
        private string requiredIngredientNameForNextStep = "고춧가루";

        [Tooltip("점수 계산에 포함할 정상 재료 이름(비어 있으면 선택 개수만 반영)")]
        public List<string> validIngredientNames = new List<string>();

        /// <summary>
        /// Indices of the picked buttons. RefreshIngredientButtonMasks uses it to show each
        /// button's selected mark, and OnClickIngredient uses it to reject a second pick of the
        /// same button.
        /// </summary>
        private readonly List<int> _selectedButtonIndices = new List<int>();
        private int _firstGroupSelectionCount;
        private int _secondGroupSelectionCount;

        public void OnClickNextStep()
        {
            // Without a slot parent, every check is skipped and the step advances at once.
            if (selectedIngredientParent == null)
            {
                Kimjang.GamePlay.instance.OnClickNextStep();
                return;
            }

            if (cookedIngredients.Count < RequiredTotalSelections)
            {
                Kimjang.GamePlay.instance.ShowAlert($"재료를 {RequiredTotalSelections}개 선택해 주세요.");
                return;
            }

            if (_firstGroupSelectionCount != PerGroupSelectionLimit ||
                _secondGroupSelectionCount != PerGroupSelectionLimit)
            {
                Kimjang.GamePlay.instance.ShowAlert("윗줄에서 2개, 아랫줄에서 2개를 선택해 주세요.");
                return;
            }

            // An empty required name turns this check off; otherwise that exact name must be among
            // the picks.
            if (!string.IsNullOrEmpty(requiredIngredientNameForNextStep) &&
                !cookedIngredients.Contains(requiredIngredientNameForNextStep))
            {
                Kimjang.GamePlay.instance.ShowAlert($"{requiredIngredientNameForNextStep}는 무조건 선택해야 해요.");
                return;
            }

            Kimjang.GamePlay.instance.OnClickNextStep();
        }

        public void Initialize()
        {
            // Replaces the list object rather than clearing it, so a reference to the old list
            // taken from this public field no longer tracks the picks.
            cookedIngredients = new List<string>();
            _firstGroupSelectionCount = 0;
            _secondGroupSelectionCount = 0;
            _selectedButtonIndices.Clear();

            if (selectedIngredientParent != null)
            {
                // Reset selected ingredient slots
                foreach (Transform child in selectedIngredientParent)
                {
                    RawImage childImage = child.GetComponent<RawImage>();
                    if (childImage != null)
                        childImage.texture = null;

                    child.gameObject.SetActive(false);
                }
            }

            // Initialize the ingredients from the list
            if (ingredientButtonParent != null && ingredientResources != null)
            {
                for (int i = 0; i < ingredientButtonParent.childCount; i++)
                {
                    GameObject newButton = ingredientButtonParent.GetChild(i).gameObject;
                    // A per-iteration copy of i: a for-loop variable is shared by all iterations,
                    // so capturing i directly would give every listener the loop's final value.
                    int buttonIndex = i;

                    // Buttons beyond the end of the resource list are still bound, but they keep
                    // whatever label and image they already had.
                    if (i < ingredientResources.Count)
                    {
                        // Set the ingredient image
                        RawImage ingredientImage = newButton.GetComponentInChildren<RawImage>();
                        if (ingredientImage != null)
                        {
                            ingredientImage.texture = ingredientResources[i].image;
                        }

                        // Set the ingredient name
                        TextMeshProUGUI ingredientName = newButton.GetComponentInChildren<TextMeshProUGUI>();
                        if (ingredientName != null)
                        {
                            ingredientName.text = ingredientResources[i].name;
                        }

                        // The selected mark is found by the fixed child path Mask/Selected; a
                        // button without that path simply shows no highlight.
                        Transform selectedMark = newButton.transform.Find("Mask/Selected");
                        if (selectedMark != null)
                        {
                            selectedMark.gameObject.SetActive(false);
                        }
                    }

                    Button currentButton = newButton.GetComponent<Button>();
                    if (currentButton == null)
                    {
                        continue;
                    }

                    // Removing earlier runtime listeners keeps repeated Initialize calls from
                    // binding the same handler several times.
                    currentButton.onClick.RemoveAllListeners();
                    currentButton.onClick.AddListener(() => OnClickIngredient(newButton, buttonIndex));
                }
            }

            RefreshIngredientButtonMasks();
        }

        private void OnClickIngredient(GameObject ingredientButton, int buttonIndex)
        {
            if (selectedIngredientParent == null || ingredientResources == null || ingredientButton == null)
            {
                return;
            }

            // Indices above 9 are rejected, so any extra buttons in the grid can never be picked.
            if (buttonIndex < 0 || buttonIndex > SecondGroupEndInclusive)
                return;

            if (_selectedButtonIndices.Contains(buttonIndex))
            {
                Kimjang.GamePlay.instance.ShowAlert("이미 선택한 재료예요.");
                return;
            }

            // Four picks fill the selection; further clicks only show an alert until the player
            // clears it.
            if (cookedIngredients.Count >= RequiredTotalSelections)
            {
                Kimjang.GamePlay.instance.ShowAlert("재료를 모두 선택했어요.");
                return;
            }

            // Example: clicking index 3 after two top-row picks is refused, while clicking index 7
            // is checked against the bottom-row count instead.
            if (buttonIndex <= FirstGroupEndInclusive)
            {
                if (_firstGroupSelectionCount >= PerGroupSelectionLimit)
                {
                    Kimjang.GamePlay.instance.ShowAlert("윗줄 재료가 모두 선택되었어요.");
                    return;
                }
            }
            else if (buttonIndex >= SecondGroupStartInclusive && buttonIndex <= SecondGroupEndInclusive)
            {
                if (_secondGroupSelectionCount >= PerGroupSelectionLimit)
                {
                    Kimjang.GamePlay.instance.ShowAlert("아랫줄 재료가 모두 선택되었어요.");
                    return;
                }
            }
            else
            {
                return;
            }

            // The label text, not the button index, identifies the ingredient; it is the text
            // Initialize wrote from ingredientResources[i].name.
            TextMeshProUGUI buttonText = ingredientButton.GetComponentInChildren<TextMeshProUGUI>();
            string selectedText = buttonText != null ? buttonText.text : string.Empty;
            if (string.IsNullOrEmpty(selectedText))
            {
                return;
            }

            // Catches a different button that carries the same name as an earlier pick, which the
            // index check above cannot see.
            if (cookedIngredients.Contains(selectedText))
            {
                Kimjang.GamePlay.instance.ShowAlert("이미 선택한 재료예요.");
                return;
            }

            // Find returns the first resource with that name, so all duplicate names resolve to
            // the first entry's textures.
            IngredientResource selectedResource = ingredientResources.Find(x => x.name == selectedText);
            if (selectedResource == null)
            {
                return;
            }

            // All four slot children must exist before any pick is placed; with fewer, every click
            // is silently ignored.
            if (selectedIngredientParent.childCount < RequiredTotalSelections)
                return;

            // The slot is chosen by the current pick count: the first pick goes to child 0 and the
            // fourth to child 3.
            Transform slotTransform = selectedIngredientParent.GetChild(cookedIngredients.Count);
            RawImage childImage = slotTransform.GetComponent<RawImage>();
            if (childImage != null)
            {
                // Falls back to the normal image when no selected variant is assigned.
                // SetNativeSize then sizes the slot to that texture's pixel dimensions.
                childImage.texture = selectedResource.selectedImage != null
                    ? selectedResource.selectedImage
                    : selectedResource.image;
                childImage.SetNativeSize();
            }

            slotTransform.gameObject.SetActive(true);

            cookedIngredients.Add(selectedText);
            _selectedButtonIndices.Add(buttonIndex);

            // Indices that reach this point are 0 to 9, so anything above 4 is a bottom-row pick.
            if (buttonIndex <= FirstGroupEndInclusive)
            {
                _firstGroupSelectionCount++;
            }
            else
            {
                _secondGroupSelectionCount++;
            }

            RefreshIngredientButtonMasks();
        }

        private void RefreshIngredientButtonMasks()
        {
            if (ingredientButtonParent == null)
                return;

            for (int i = 0; i < ingredientButtonParent.childCount; i++)
            {
                Transform root = ingredientButtonParent.GetChild(i);
                Transform selectedMark = root.Find("Mask/Selected");
                // The marks are rebuilt from _selectedButtonIndices on every call, so they match
                // the picks after both selecting and clearing.
                if (selectedMark != null)
                    selectedMark.gameObject.SetActive(_selectedButtonIndices.Contains(i));
            }
        }

        public void OnClickClearSelectedIngredient()
        {
            // The list exists only after Initialize; before that, clearing does nothing.
            if (cookedIngredients == null)
            {
                return;
            }

            cookedIngredients.Clear();
            _firstGroupSelectionCount = 0;
            _secondGroupSelectionCount = 0;
            _selectedButtonIndices.Clear();

            // selectedIngredientParent가 있으면 자식들을 비파괴적으로 초기화
            if (selectedIngredientParent != null)
            {
                // Reset selected ingredient slots
                foreach (Transform child in selectedIngredientParent)
                {
                    RawImage childImage = child.GetComponent<RawImage>();
                    if (childImage != null)
                        childImage.texture = null;

                    child.gameObject.SetActive(false);
                }
            }

            // 타일 마스크는 선택 해제에 맞춰 다시 갱신
            RefreshIngredientButtonMasks();
        }

        /// <summary>
        /// Step4DragItem이 드롭 슬롯 밖에서 끌어와 슬롯에 놓였을 때 호출됩니다.
        /// </summary>
        public void NotifyItemPlacedInDropSlot()
        {
        }

        /// <summary>
        /// 계층 순서(decorationParent 아래 깊이 우선)대로 Step4DragItem 목록을 반환합니다.
        /// </summary>
        public List<KimjangStep4DragItem> GetDecorationDragItemsInHierarchyOrder()
        {
            List<KimjangStep4DragItem> ordered = new List<KimjangStep4DragItem>();
            if (decorationParent == null)
                return ordered;

            // GetComponentsInChildren walks the hierarchy depth first and includes inactive
            // objects and decorationParent itself, which gives the order this method promises.
            KimjangStep4DragItem[] all = decorationParent.GetComponentsInChildren<KimjangStep4DragItem>(true);
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i] != null)
                    ordered.Add(all[i]);
            }

            // Always returns a new list, which is empty when no parent is set or no items are
            // found.
            return ordered;
        }
    }
}
