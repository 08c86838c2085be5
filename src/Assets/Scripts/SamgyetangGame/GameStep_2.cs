/*
 * Runs the ingredient pick. Initialize fills the buttons under ingredientButtonParent from
 * ingredientResources by child index and wires their clicks. Each click adds the button's label
 * text to cookedIngredients and shows that ingredient's selectedImage in the next free cell under
 * selectedIngredientParent. The number of cells caps the selection and must also be reached before
 * moving on. cookedIngredients is later read by GameStep_3 to choose the pot animator, by GameOver
 * for tags and decorations, and by GetScore here. Decoration children named after the picked
 * ingredients are updated after every change.
 */
using System.Collections.Generic;
using Samgyetang;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SamgyetangGame
{
    public class GameStep_2 : MonoBehaviour
    {
        [System.Serializable]
        public class IngredientResource
        {
            /// <summary>
            /// Matched by exact text against a button's label, which Initialize sets from this
            /// name.
            /// </summary>
            public string name;
            public Texture image;
            public Texture selectedImage;
        }

        public Transform ingredientButtonParent;
        public Transform selectedIngredientParent;

        public List<IngredientResource> ingredientResources;
        /// <summary>
        /// The order matches the filled cells: entry n is shown in child n of
        /// selectedIngredientParent.
        /// </summary>
        public List<string> cookedIngredients;

        [Tooltip("점수 계산에 포함할 정상 재료 이름(비어 있으면 선택 개수만 반영)")]
        [SerializeField]
        private List<string> validIngredientNames = new List<string>();

        [Tooltip("직계 자식 이름이 cookedIngredients 재료명과 일치할 때만 활성화합니다. 비어 두면 동작하지 않습니다.")]
        [SerializeField]
        private Transform ingredientDecorationRoot;

        public void Initialize()
        {
            cookedIngredients = new List<string>();

            if (selectedIngredientParent != null)
            {
                foreach (Transform t in selectedIngredientParent)
                {
                    // Every cell needs a RawImage; clearing the texture and hiding the cell makes
                    // each run start empty.
                    t.GetComponent<RawImage>().texture = null;
                    t.gameObject.SetActive(false);
                }
            }

            RefreshIngredientDecorationByName();

            if (ingredientButtonParent != null && ingredientResources != null)
            {
                // Buttons beyond ingredientResources.Count keep their prefab label and image but
                // still get a listener; a click on one is ignored unless its label equals some
                // resource name.
                for (int i = 0; i < ingredientButtonParent.childCount; i++)
                {
                    GameObject newButton = ingredientButtonParent.GetChild(i).gameObject;

                    if (i < ingredientResources.Count)
                    {
                        newButton.GetComponentInChildren<RawImage>().texture = ingredientResources[i].image;
                        newButton.GetComponentInChildren<TextMeshProUGUI>().text = ingredientResources[i].name;

                        Transform selected = newButton.transform.Find("Mask/Selected");
                        if (selected != null)
                        {
                            selected.gameObject.SetActive(false);
                        }
                    }

                    newButton.GetComponent<Button>().onClick.RemoveAllListeners();
                    // newButton is declared inside the loop, so each closure captures its own
                    // button.
                    newButton.GetComponent<Button>().onClick.AddListener(() => OnClickIngredient(newButton));
                }
            }
        }

        private void OnClickIngredient(GameObject ingredientButton)
        {
            if (selectedIngredientParent == null || ingredientResources == null)
            {
                return;
            }

            // Capacity is the number of cell children; once all cells are full, clicks do nothing,
            // not even move the highlight.
            if (cookedIngredients.Count >= selectedIngredientParent.childCount)
            {
                return;
            }

            foreach (Transform button in ingredientButtonParent)
            {
                Transform selected = button.transform.Find("Mask/Selected");
                if (selected != null)
                {
                    // The highlight moves to the clicked button before the duplicate check, so
                    // clicking a chosen ingredient again still highlights it.
                    selected.gameObject.SetActive(button == ingredientButton.transform);
                }
            }

            string selectedText = ingredientButton.GetComponentInChildren<TextMeshProUGUI>().text;
            if (cookedIngredients.Contains(selectedText))
            {
                GamePlay.instance.ShowAlert("이미 선택한 재료예요.");
                return;
            }

            IngredientResource selectedIngredient = ingredientResources.Find(x => x.name == selectedText);
            if (selectedIngredient == null)
            {
                return; // 오류 메시지 대신, 프리팹에 연결되지 않은 버튼을 무시하고 넘어감.
            }

            // Cells fill in order, so the third pick goes into child index 2; clearing resets the
            // count and starts again at child 0.
            Transform cell = selectedIngredientParent.GetChild(cookedIngredients.Count);
            cell.GetComponent<RawImage>().texture = selectedIngredient.selectedImage;
            // SetNativeSize resizes the cell to the selected texture's pixel size.
            cell.GetComponent<RawImage>().SetNativeSize();
            cell.gameObject.SetActive(true);

            cookedIngredients.Add(selectedText);
            RefreshIngredientDecorationByName();
        }

        /// <summary>
        /// 선택창에 넣은 재료를 모두 비웁니다(새로 고르기 전에 호출).
        /// </summary>
        public void OnClickClearSelectedIngredient()
        {
            if (cookedIngredients == null)
            {
                return;
            }

            cookedIngredients.Clear();

            if (selectedIngredientParent != null)
            {
                foreach (Transform t in selectedIngredientParent)
                {
                    t.GetComponent<RawImage>().texture = null;
                    t.gameObject.SetActive(false);
                }
            }

            if (ingredientButtonParent != null)
            {
                foreach (Transform button in ingredientButtonParent)
                {
                    Transform selected = button.transform.Find("Mask/Selected");
                    if (selected != null)
                    {
                        selected.gameObject.SetActive(false);
                    }
                }
            }

            Samgyetang.SamgyetangGameManager.instance.PlaySound(Samgyetang.SamgyetangGameManager.SoundType.Button);
            RefreshIngredientDecorationByName();
        }

        /// <summary>
        /// <see cref="ingredientDecorationRoot"/>의 직계 자식 중 이름이 cookedIngredients에 포함된 것만 켭니다.
        /// </summary>
        private void RefreshIngredientDecorationByName()
        {
            if (ingredientDecorationRoot == null)
            {
                return;
            }

            var set = cookedIngredients != null
                ? new HashSet<string>(cookedIngredients)
                : new HashSet<string>();

            foreach (Transform child in ingredientDecorationRoot)
            {
                child.gameObject.SetActive(set.Contains(child.name));
            }
        }

        public void OnClickNextStep()
        {
            // The check uses the cell count, while the alert text is fixed.
            if (cookedIngredients.Count < selectedIngredientParent.childCount)
            {
                GamePlay.instance.ShowAlert("재료를 3개 선택해 주세요.");
                return;
            }

            GamePlay.instance.OnClickNextStep();
        }

        /// <summary>
        /// Moves to the next step without the filled-cells check that OnClickNextStep applies.
        /// </summary>
        public void OnClickStopCooking()
        {
            Samgyetang.SamgyetangGameManager.instance.PlaySound(Samgyetang.SamgyetangGameManager.SoundType.Button);
            GamePlay.instance.OnClickNextStep();
        }

        /// <summary>
        /// For example, 인삼, 마늘 and 초콜릿 give 2 matches and 20 points, which GameOver tags A2.
        /// Repeated picks cannot raise the count, because OnClickIngredient rejects repeats.
        /// </summary>
        public int GetScore()
        {
            // 필수 재료를 3개 이상 고르면 40점, 2개면 20점, 그 외 10점
            var requiredIngredients = new List<string> { "인삼", "마늘", "찹쌀", "대추", "대파" };
            int correctPick = 0;
            foreach (string ingredient in cookedIngredients)
            {
                if (requiredIngredients.Contains(ingredient))
                {
                    correctPick++;
                }
            }

            if (correctPick >= 3) return 40;
            if (correctPick == 2) return 20;
            return 10;
        }
    }
}
