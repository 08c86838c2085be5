/*
 * Fills the result panel with the final score and eaten count. The score text is resized to its
 * preferred width plus 5 units, and the count is set into a fixed sentence.
 */
using TMPro;
using UnityEngine;

namespace SongpyeonEating
{
    public class ResultManager : MonoBehaviour
    {
        public TextMeshProUGUI scoreText; // 결과 점수
        public TextMeshProUGUI countText; // 게임 결과 글(송편 카운팅)

        void Start()
        {
        }

        public void SetData(int score, int count)
        {
            scoreText.text = score.ToString();
            scoreText.rectTransform.sizeDelta = new Vector2(scoreText.preferredWidth + 5f, scoreText.rectTransform.sizeDelta.y); // 가운데 정렬되게 수정
            countText.text = $"총 {count}개의 송편을\n먹었어요!";
        }





    }
}
