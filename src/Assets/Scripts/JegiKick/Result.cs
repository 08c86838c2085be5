/*
 * Fills the result screen with the totals GameManager passes in, then widens the max-combo label
 * to fit its text.
 */
using TMPro;
using UnityEngine;

namespace JegiKick
{
    public class Result : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI scoreText;
        [SerializeField]
        TextMeshProUGUI kickCountText;
        [SerializeField]
        TextMeshProUGUI maxComboText;
        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {

        }

        public void SetResult(int _score, int _maxCombo, int _kickCount)
        {
            scoreText.text = _score.ToString();
            kickCountText.text = string.Format("총 {0}번의 제기를\n찼어요!", _kickCount);
            maxComboText.text = string.Format("최대 연속 제기차기 횟수 : {0}회", _maxCombo);
            // preferredWidth is the width TextMeshPro needs for the current text, so the label
            // fits its text while keeping its height.
            maxComboText.rectTransform.sizeDelta = new Vector2(maxComboText.preferredWidth, maxComboText.rectTransform.sizeDelta.y);
        }

        void Update()
        {

        }
    }
}
