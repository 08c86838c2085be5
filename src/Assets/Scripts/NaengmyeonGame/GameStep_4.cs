/*
 * Runs the garnish step. Initialize fills each garnish button from the resource list by index and
 * empties the row of selected-garnish slots. Each button click then places the matching resource
 * image into the next free slot. The number of slot children under selectedDecorationParent sets
 * both how many garnishes can be picked and how many OnClickFinish requires before it hands over
 * to NaengmyeonGameManager's game over. Selections are stored as label text, which links a button
 * back to its resource and to validDecorationNames, and GetDecorationTag turns the list into D1,
 * D2 or D3.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Naengmyeon;
using System.Collections.Generic;

namespace NaengmyeonGame
{
    // 냉면(면) 만들기 4: 고명 고르기
    public class GameStep_4 : MonoBehaviour
    {
        /// <summary>
        /// Inspector entry for one garnish; name must match the button label exactly, because
        /// OnClickDecoration looks the resource up by that text.
        /// </summary>
        [System.Serializable]
        public class DecorationResource
        {
            public string name;
            public Texture image;
            /// <summary>
            /// Shown in the selected slot when set; otherwise the slot falls back to image.
            /// </summary>
            public Texture selectedImage;
        }

        /// <summary>
        /// The child order matches decorationResources by index: child i gets resource i's image
        /// and name.
        /// </summary>
        public Transform decorationButtonParent; // 고명 버튼들의 부모
        /// <summary>
        /// Each child is one slot, filled in order; the child count is both the selection limit and
        /// the amount OnClickFinish requires.
        /// </summary>
        public Transform selectedDecorationParent; // 선택된 고명 표시용 부모

        public List<DecorationResource> decorationResources; // 고명 리소스 목록

        /// <summary>
        /// Label texts of the chosen garnishes in pick order; entry k is shown in slot k of
        /// selectedDecorationParent.
        /// </summary>
        public List<string> selectedDecorations;    // 선택된 고명 목록

        /// <summary>
        /// Sibling index of the most recently picked button, or -1 when nothing is picked;
        /// GetSelectedStyleIndex reports -1 as 0.
        /// </summary>
        [Header("결과 화면 최종 연출 인덱스")]
        [SerializeField] private int selectedStyleIndex = -1;

        /// <summary>
        /// Label texts that count toward the D1/D2 tag; a name only matches if the button text is
        /// exactly the same.
        /// </summary>
        private List<string> validDecorationNames = new List<string>
        {
            "삶은 달걀", 
            "자른 파", 
            "무채", 
            "삶은 고기"
        };
        
        /// <summary>
        /// 단계 진입 시 초기화
        /// </summary>
        public void Initialize()
        {
            // Selections are cleared before the slots are emptied, so a second run starts with
            // every slot free.
            selectedStyleIndex = -1;
            selectedDecorations = new List<string>();
            if (selectedDecorationParent != null)
            {
                foreach (Transform child in selectedDecorationParent)
                {
                    RawImage childImage = child.GetComponent<RawImage>();
                    if (childImage != null) childImage.texture = null;
                    child.gameObject.SetActive(false);
                }
            }
            if(decorationButtonParent != null && decorationResources != null)
            {
                for (int i = 0; i < decorationButtonParent.childCount; i++)
                {
                    GameObject buttonObject = decorationButtonParent.GetChild(i).gameObject;

                    // Buttons past the end of the resource list keep their scene visuals, but they
                    // still get a click listener below.
                    if (i < decorationResources.Count)
                    {
                        RawImage decorationImage = buttonObject.GetComponentInChildren<RawImage>();
                        if (decorationImage != null)
                            decorationImage.texture = decorationResources[i].image;

                        TextMeshProUGUI decorationText = buttonObject.GetComponentInChildren<TextMeshProUGUI>();
                        if (decorationText != null)
                            decorationText.text = decorationResources[i].name;

                        Transform selectedImage = buttonObject.transform.Find("Mask/Selected");
                        if (selectedImage != null)
                            selectedImage.gameObject.SetActive(false);
                    }

                    Button button = buttonObject.GetComponent<Button>();
                    if (button != null)
                    {
                        button.onClick.RemoveAllListeners();
                        // buttonObject is declared inside the loop, so each lambda captures its
                        // own button rather than the last one.
                        button.onClick.AddListener(() => OnClickDecoration(buttonObject));
                    }
                }
            }
        }
        
        /// <summary>
        /// 고명 버튼 클릭 시 호출
        /// </summary>
        /// <param name="decorationButton"></param>
        private void OnClickDecoration(GameObject decorationButton)
        {
            if (selectedDecorationParent == null || decorationResources == null) return;
            // Once every slot is filled, further clicks do nothing; Clear is the only way to pick
            // again.
            if (selectedDecorations.Count >= selectedDecorationParent.childCount) return;

            // The highlight moves to the clicked button before the duplicate and resource checks,
            // so it moves even when the click adds nothing.
            foreach (Transform child in decorationButtonParent)
            {
                Transform selectedImage = child.Find("Mask/Selected");
                if (selectedImage != null)
                {
                    selectedImage.gameObject.SetActive(child == decorationButton.transform);
                }
            }

            TextMeshProUGUI decorationText = decorationButton.GetComponentInChildren<TextMeshProUGUI>();
            string selectedName = decorationText != null ? decorationText.text : string.Empty;
            // A button with no label or an empty label cannot be selected, since the label is the
            // lookup key.
            if (string.IsNullOrEmpty(selectedName)) return;
            if (selectedDecorations.Contains(selectedName))
            {
                GamePlay.instance.ShowAlert("이미 선택한 고명이예요.");
                return;
            }

            // The first resource with an identical name is used; a label that differs, for example
            // by spacing, finds none and nothing is added.
            DecorationResource resource = decorationResources.Find(x => x.name == selectedName);
            if (resource == null) return;

            // The next free slot is the one at index Count: with 2 picks so far, the third garnish
            // goes into child 2.
            Transform target = selectedDecorationParent.GetChild(selectedDecorations.Count);
            RawImage targetImage = target.GetComponent<RawImage>();
            if (targetImage != null)
            {
                targetImage.texture = resource.selectedImage != null ? resource.selectedImage : resource.image;
                // SetNativeSize sizes the slot to the texture, so slot size follows each garnish
                // image rather than the layout.
                targetImage.SetNativeSize();
            }
            target.gameObject.SetActive(true);

            selectedDecorations.Add(selectedName);
            
            // The last picked button decides the index, so picking buttons 2 then 0 leaves 0.
            selectedStyleIndex = decorationButton.transform.GetSiblingIndex();
        }

        public void OnClickClearSelectedDecoration()
        {
            // A null list means Initialize has not run; nothing is reset in that case.
            if (selectedDecorations == null) return;

            selectedDecorations.Clear();
            selectedStyleIndex = -1;

            if (selectedDecorationParent != null)
            {
                foreach (Transform child in selectedDecorationParent)
                {
                    RawImage childImage = child.GetComponent<RawImage>();
                    if (childImage != null) childImage.texture = null;
                    child.gameObject.SetActive(false);
                }
            }

            if (decorationButtonParent != null)
            {
                foreach (Transform child in decorationButtonParent)
                {
                    Transform selectedImage = child.Find("Mask/Selected");
                    if (selectedImage != null)
                    {
                        selectedImage.gameObject.SetActive(false);
                    }
                }
            }
        }
        
        /// <summary>
        /// 냉면 고명 버튼 클릭 시 호출
        /// </summary>
        /// <param name="styleIndex"></param>
        public void OnSelectStyle(int styleIndex)
        {
            // Set directly by a UI event; the next garnish pick or Clear overwrites it.
            selectedStyleIndex = styleIndex;
        }
        
        /// <summary>
        /// 냉면 완성 버튼 클릭 시 호출
        /// </summary>
        public void OnClickFinish()
        {
            if (selectedDecorationParent != null && selectedDecorations != null)
            {
                // With 3 slots and 2 picks, the alert asks for 3 and the game does not end.
                int requiredCount = selectedDecorationParent.childCount;
                if (selectedDecorations.Count < requiredCount)
                {
                    GamePlay.instance.ShowAlert($"고명을 {requiredCount}개 선택해 주세요.");
                    return;
                }
            }
            else
            {
                // Without slots or a list, the fallback requires at least one pick (or
                // OnSelectStyle) through the style index.
                if (selectedStyleIndex < 0)
                {
                    GamePlay.instance.ShowAlert("고명을 선택해 주세요.");
                    return;
                }
            }
            NaengmyeonGameManager.instance.OnClickGameOver();
        }
        
        /// <summary>
        /// 선택된 스타일 인덱스 반환
        /// </summary>
        /// <returns></returns>
        public int GetSelectedStyleIndex()
        {
            // Nothing picked (-1) is reported as 0, so callers always get an index of 0 or more.
            if (selectedStyleIndex >= 0)
                return selectedStyleIndex;
            return 0;
        }

        public string GetDecorationTag()
        {
            if (selectedDecorations == null || selectedDecorations.Count == 0)
            {
                return "D3";
            }

            // Counts picks found in validDecorationNames; duplicates cannot occur, because
            // OnClickDecoration rejects them.
            int validCount = 0;
            for (int i = 0; i < selectedDecorations.Count; i++)
            {
                if (validDecorationNames.Contains(selectedDecorations[i]))
                {
                    validCount++;
                }
            }

            // For example, "삶은 달걀" and "무채" plus one other name give 2 matches and D1; a single
            // match gives D2; none gives D3.
            if (validCount >= 2) return "D1";
            if (validCount == 1) return "D2";

            return "D3";
        }
    }
}
