/*
 * Builds the result message from the salt step. It finds GameStep_2 under GamePlay's instance,
 * reads how many salt cups were added, and maps that count to a score and a message. Only the
 * message is shown on screen; the score is only written to the log.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Kimjang;

namespace KimjangGame
{
    // 김장 체험(김치 만들기) 게임오버 화면
    public class GameOver : MonoBehaviour
    {
        [SerializeField, Tooltip("체크 시 ShowScoreBoard에서 콘솔 로그.")]
        private bool logScoreDebug = true;

        public TextMeshProUGUI finalMessageText;

        /// <summary>
        /// 점수판 표시.
        /// </summary>
        public void ShowScoreBoard()
        {
            // Passing true includes inactive children, so the step is found even if its object is
            // hidden; if none is found, the count is 0.
            GameStep_2 saltStep = GamePlay.instance.GetComponentInChildren<GameStep_2>(true);
            int saltCount = saltStep != null ? saltStep.GetSelectedSaltCount() : 0;

            (int saltScore, string messageText) = GetSaltOutcome(saltCount);

            if (logScoreDebug)
            {
                Debug.Log($"[김장 GameOver] 소금컵={saltCount}({saltScore})", this);
            }

            if (finalMessageText != null)
            {
                finalMessageText.text = messageText;
            }
        }

        /// <summary>
        /// 3 cups gives 0 and "perfect", 1–2 cups give -10, 4 or more give -10 with the salty text,
        /// and 0 or negative gives -15 with the same text as 1–2.
        /// </summary>
        private static (int score, string messageText) GetSaltOutcome(int saltCount)
        {
            if (saltCount >= 1 && saltCount <= 2)
            {
                return (-10, "조금 싱겁지만,\n맛있는 김치예요!");
            }

            if (saltCount == 3)
            {
                return (0, "완벽하게 맛있는\n김치예요!");
            }

            if (saltCount >= 4)
            {
                return (-10, "조금 짜지만,\n맛있는 김치예요");
            }

            return (-15, "조금 싱겁지만,\n맛있는 김치예요!");
        }
    }
}
