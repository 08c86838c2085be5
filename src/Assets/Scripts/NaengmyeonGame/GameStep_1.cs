/*
 * Runs the ingredient-picking step. Initialize labels the button children from ingredientResources
 * by index, empties the selection slots and wires each button to OnClickIngredient. Each click
 * takes the ingredient name from the button's label, puts its texture into the next free slot and
 * appends the name to cookedIngredients. The number of slot children is both the maximum and the
 * count OnClickNextStep requires. GameStep_2 and GameOver read cookedIngredients directly, and
 * Initialize must run first because it creates that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace NaengmyeonGame
{
    public class GameStep_1 : MonoBehaviour
    {
        public Transform ingredientButtonParent;        // 재료 버튼 목록망 UI
        public Transform selectedIngredientParent;    // 선택한 재료 목록망 UI
        public List<IngredientResource> ingredientResources;
        public List<string> cookedIngredients;

        [Tooltip("점수 계산에 포함할 정상 재료 이름(비어 있으면 선택 개수만 반영)")]
        private List<string> validIngredientNames = new List<string> { "사골", "멸치", "무", "다시마", "소고기" };

        public void Initialize()
        {
            // A new list discards earlier picks when the step is initialised again.
            cookedIngredients = new List<string>();
            if (selectedIngredientParent != null)
            {
                foreach (Transform item in selectedIngredientParent)
                {
                    // Each slot child is expected to carry a RawImage.
                    item.GetComponent<RawImage>().texture = null;
                    item.gameObject.SetActive(false);
                }
            }

            if (ingredientButtonParent != null && ingredientResources != null)
            {
                for (int i = 0; i < ingredientButtonParent.childCount; i++)
                {
                    GameObject newButton = ingredientButtonParent.GetChild(i).gameObject;
                    // Buttons beyond the resource count keep their existing image and label but
                    // still receive a click listener.
                    if (i < ingredientResources.Count)
                    {
                        newButton.GetComponentInChildren<RawImage>().texture = ingredientResources[i].image;
                        newButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = ingredientResources[i].name;
                        var selectedMask = newButton.transform.Find("Mask/Selected");
                        if (selectedMask != null) selectedMask.gameObject.SetActive(false);
                    }
                    // Removing listeners first keeps repeated Initialize calls from stacking
                    // duplicate handlers on a button.
                    newButton.GetComponent<Button>().onClick.RemoveAllListeners();
                    // newButton is declared inside the loop body, so each lambda captures its own
                    // button rather than the last one.
                    newButton.GetComponent<Button>().onClick.AddListener(() => OnClickIngredient(newButton));
                }
            }
        }

        private void OnClickIngredient(GameObject ingredientButton)
        {
            if (selectedIngredientParent == null || ingredientResources == null) return;
            // Selection is full once the pick count equals the number of slots.
            if (cookedIngredients.Count >= selectedIngredientParent.childCount) return;

            // The highlight moves to the clicked button before the duplicate and lookup checks, so
            // it changes even when the click is then rejected.
            foreach (Transform item in ingredientButtonParent)
            {
                var sel = item.transform.Find("Mask/Selected");
                if (sel != null) sel.gameObject.SetActive(item == ingredientButton.transform);
            }

            // The label text serves as the ingredient's identity. The resource is found by name,
            // so resource names must be unique and equal to the labels.
            string selectedText = ingredientButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().text;

            if (cookedIngredients.Contains(selectedText))
            {
                Naengmyeon.GamePlay.instance.ShowAlert("이미 선택한 재료예요.");
                return;
            }

            IngredientResource selectedIngredient = ingredientResources.Find(x => x.name == selectedText);
            if (selectedIngredient == null) return;

            // Slots fill in pick order: with two picks already made, the third goes into slot
            // child 2.
            Transform emptySlot = selectedIngredientParent.GetChild(cookedIngredients.Count);
            Texture texture = selectedIngredient.selectedImage != null ? selectedIngredient.selectedImage : selectedIngredient.image;
            emptySlot.GetComponent<RawImage>().texture = texture;
            emptySlot.gameObject.SetActive(true);

            cookedIngredients.Add(selectedText);
        }

        public void OnClickClearSelectedIngredient()
        {
            if (cookedIngredients == null) return;

            // Clearing in place keeps the same list instance that other steps read.
            cookedIngredients.Clear();

            if (selectedIngredientParent != null)
            {
                foreach (Transform item in selectedIngredientParent)
                {
                    item.GetComponent<RawImage>().texture = null;
                    item.gameObject.SetActive(false);
                }
            }

            if (ingredientButtonParent != null)
            {
                foreach (Transform button in ingredientButtonParent)
                {
                    var sel = button.transform.Find("Mask/Selected");
                    if (sel != null) sel.gameObject.SetActive(false);
                }
            }
        }

        public void OnClickNextStep()
        {
            if (selectedIngredientParent == null)
            {
                Naengmyeon.GamePlay.instance.OnClickNextStep();
                return;
            }

            // With three slot children and two picks, the alert shows and the step does not
            // advance.
            int requiredCount = selectedIngredientParent.childCount;
            if (cookedIngredients.Count < requiredCount)
            {
                Naengmyeon.GamePlay.instance.ShowAlert($"재료를 {requiredCount}개 선택해 주세요.");
                return;
            }

            Naengmyeon.GamePlay.instance.OnClickNextStep();
        }

        /// <summary>점수표 조합 키의 국물 재료 구간 태그.</summary>
        /// <returns>A1(정상 재료 3개 이상) / A2(2개) / A3(1개 이하)</returns>
        public string GetSoupIngredientTier()
        {
            // No picks, or no list yet, counts as the lowest tier.
            if (cookedIngredients == null || cookedIngredients.Count == 0) return "A3";
            int matchCount = 0;
            for (int i = 0; i < cookedIngredients.Count; i++)
            {
                // Duplicates are blocked when picking, so each valid name counts at most once. For
                // example, two valid names plus one other ingredient gives matchCount 2, which is
                // A2.
                if (validIngredientNames.Contains(cookedIngredients[i])) matchCount++;
            }
            if (matchCount >= 3) return "A1";
            if (matchCount == 2) return "A2";
            return "A3";
        }

        [Serializable]
        public class IngredientResource
        {   // 인스펙터 창에서 확인할 수 있는 재료 리소스 정보 클래스.
            public string name; // 재료명
            public Texture image;   // 리소스 이미지
            public Texture selectedImage;
        }
    }
}
