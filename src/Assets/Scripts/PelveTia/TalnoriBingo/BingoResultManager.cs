using PelveTia.TalnoriBingo;
using TMPro;
using UnityEngine;

namespace PelveTia.TalnoriBingo
{
    /// <summary>
    /// 게임 오브젝트에 붙이는 결과 화면용 스크립트입니다.
    /// 리셋 버튼은 BingoGameManager.OnResetButton()을 호출합니다.
    /// </summary>
    public class BingoResultManager : MonoBehaviour
    {
        [Header("UI")]
        [Tooltip("게임 결과 표시 (성공 / 실패)")]
        public TextMeshProUGUI bingoLineCountText;

        /// <param name="clearedStageCount">클리어한 스테이지 수 (호환용)</param>
        /// <param name="qualifyingBingoCount">조건에 맞은 빙고 줄 합 (호환용)</param>
        public void SetData(int clearedStageCount, int qualifyingBingoCount, bool success)
        {
            // Only the success flag reaches the screen; the two counts are accepted but never
            // displayed.
            if (bingoLineCountText != null)
                bingoLineCountText.text = success ? "성공" : "실패";
        }

        /// <summary>결과 화면에서 리셋 버튼을 누를 때 연결</summary>
        public void OnResetButton()
        {
            // Does nothing when no BingoGameManager instance exists, so the button cannot throw.
            if (BingoGameManager.Instance != null)
                BingoGameManager.Instance.OnResetButton();
        }
    }
}
