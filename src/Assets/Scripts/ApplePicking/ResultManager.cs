/*
 * Shows the finished round's score, with culture-based thousand separators and a smaller suffix
 * made with TextMeshPro size tags, and the play time as minutes and seconds; its reset button
 * returns to the intro screen.
 */
using UnityEngine;
using TMPro;

namespace ApplePicking
{
    public class ResultManager : MonoBehaviour
    {
        public TextMeshProUGUI scoreText;
        public TextMeshProUGUI timeText;

        [Header("점수 표시 (TextMeshPro 리치 텍스트)")]
        [Tooltip("'점' 글자만 상대 크기. 예: 0.65 = 숫자 폰트 대비 65%. TMP 컴포넌트에 Rich Text 켜져 있어야 함")]
        [Range(0.3f, 1f)]
        [SerializeField] private float pointSuffixScale = 0.65f;

        // 천 단위 구분된 숫자 뒤에 작은 크기의 접미사를 붙임
        private string FormatScoreWithSmallSuffix(int score, float baseFontSize, string suffix = "점")
        {
            // Suffix size is the text's font size times the scale, at least 10: 36 × 0.65 = 23.4
            // rounds to 23, giving a result like '12,345<size=23>점</size>'.
            int smallSize = Mathf.Max(10, Mathf.RoundToInt(baseFontSize * pointSuffixScale));
            return $"{score:N0}<size={smallSize}>{suffix}</size>";
        }

        private void Start()
        {

        }

        public void SetData(int score, float elapsedTime)   // 점수 및 플레이 시간 값 불러오기
        {
            // 베이스는 TMP Inspector의 폰트 사이즈; '점'만 작게 표시
            scoreText.text = FormatScoreWithSmallSuffix(score, scoreText.fontSize, "점");

            int min = Mathf.FloorToInt(elapsedTime / 60);
            // For example, 125.7 s gives 2 minutes and 5 seconds, shown as 02:05.
            int sec = Mathf.FloorToInt(elapsedTime % 60);

            timeText.text = string.Format("{0:00}:{1:00}의 시간을\n기록했어요!", min, sec);
        }

        public void OnResetButton()
        {
            GameManager.instance.OnResetButton();
        }
    }
}
