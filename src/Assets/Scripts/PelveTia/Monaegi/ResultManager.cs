/*
 * Fills the result screen from a clear flag and a score, and sends the retry button back to the
 * game manager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

namespace PelveTia.Monaegi
{
    /// <summary>
    /// 결과 화면에 결과 데이터를 표시하는 코드.
    /// </summary>
    public class ResultManager : MonoBehaviour
    {
        [Header("UI")]
        public TextMeshProUGUI resultTitleText;
        public TextMeshProUGUI scoreText;
        public GameObject missionClearedSign;
        public GameObject missionFailedSign;

        /// <summary>
        /// The clear flag picks the title and shows exactly one of the two signs. N0 adds group
        /// separators, so 12345 shows as 12,345 in the current culture.
        /// </summary>
        public void SetData(bool isAllRoundsCleared, int score)
        {
            if (resultTitleText != null)
                resultTitleText.text = isAllRoundsCleared ? "성공!" : "실패";
            if (missionClearedSign != null)
                missionClearedSign.SetActive(isAllRoundsCleared);
            if (missionFailedSign != null)
                missionFailedSign.SetActive(!isAllRoundsCleared);
            if (scoreText != null)
                scoreText.text = $"총 {score:N0}점을\n획득했어요!";
        }

        public void OnResetButton()
        {
            // Does nothing when no GameManager instance is registered.
            if (GameManager.Instance != null)
                GameManager.Instance.OnResetButton();
        }
    }
}
