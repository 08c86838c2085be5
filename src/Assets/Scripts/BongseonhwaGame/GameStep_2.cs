/*
 * Runs the powder choice step. Initialize renames each child button of powderButtonParent to its
 * index, hides every Mask/Selected mark and wires clicks. A click shows the mark only on the
 * clicked button and stores that button's name. The next step needs a choice.
 * GetSelectedPowderIndex parses the stored name back to a number, for the end screen.
 */
using Bongseonhwa;
using UnityEngine;
using UnityEngine.UI;

namespace BongseonhwaGame
{
    public class GameStep_2 : MonoBehaviour
    {
        [Tooltip("선택된 가루 버튼의 이름(인덱스 문자열)")]
        [SerializeField] private string selectedPowderId = string.Empty;

        [Tooltip("가루 선택 버튼 4개를 자식으로 가진 부모 Transform")]
        public Transform powderButtonParent;

        public void Initialize()
        {
            selectedPowderId = string.Empty;
            if (powderButtonParent == null)
                return;

            int index = 0;
            foreach (Transform powderButton in powderButtonParent)
            {
                // Renaming makes the name the index that is parsed later; the third child, for
                // example, becomes "2".
                powderButton.name = index.ToString();

                Transform selected = powderButton.Find("Mask/Selected");
                if (selected != null)
                    selected.gameObject.SetActive(false);

                var button = powderButton.GetComponent<Button>();
                if (button != null)
                {
                    button.onClick.RemoveAllListeners();
                    // The foreach variable is new for each iteration, so each listener passes its
                    // own button.
                    button.onClick.AddListener(() => OnClickPowder(powderButton));
                }

                index++;
            }
        }

        public void OnClickPowder(Transform powderButton)
        {
            if (powderButtonParent == null || powderButton == null)
                return;

            foreach (Transform child in powderButtonParent)
            {
                Transform selected = child.Find("Mask/Selected");
                if (selected != null)
                    selected.gameObject.SetActive(child == powderButton);
            }

            selectedPowderId = powderButton.name;
        }

        public void OnClickNextStep()
        {
            if (string.IsNullOrEmpty(selectedPowderId))
            {
                GamePlay.instance.ShowAlert("가루를 선택해 주세요.");
                return;
            }

            GamePlay.instance.OnClickNextStep();
        }

        public int GetSelectedPowderIndex()
        {
            if (string.IsNullOrEmpty(selectedPowderId))
                return 0;

            // The name "2" gives 2; a name that is not a number gives 0, the same as no choice.
            if (int.TryParse(selectedPowderId, out int index))
                return index;

            return 0;
        }

        public int GetScore()
        {
            if (string.IsNullOrEmpty(selectedPowderId))
                return 0;

            // Any choice scores a flat 30, no matter which powder.
            return 30;      // 4개 중 하나 선택 → 30
        }
    }
}
