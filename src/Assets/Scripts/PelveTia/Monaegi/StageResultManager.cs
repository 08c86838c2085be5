/*
 * Shows a stage-end panel for stage N, writing its success or failure text and showing exactly one
 * of the clear and fail signs; unassigned elements are skipped.
 */
using TMPro;
using UnityEngine;

namespace PelveTia.Monaegi
{
    /// <summary>
    /// 1, 2단계가 끝났을 때 단계 성공/실패를 보여주는 패널.
    /// "다음" 버튼은 GamePlay.ContinueToNextStage에 연결한다.
    /// </summary>
    public class StageResultManager : MonoBehaviour
    {
        [Header("UI")]
        public TextMeshProUGUI stageResultText;
        public GameObject stageClearedSign;
        public GameObject stageFailedSign;

        public void Show(int stageNumber, bool stageCleared)
        {
            gameObject.SetActive(true);
            if (stageResultText != null)
                stageResultText.text = stageCleared ? $"{stageNumber}단계 성공!" : $"{stageNumber}단계 실패";
            if (stageClearedSign != null)
                stageClearedSign.SetActive(stageCleared);
            if (stageFailedSign != null)
                stageFailedSign.SetActive(!stageCleared);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
