/*
 * Fills the result screen with the score and the successful-jump count, both read from GamePlay
 * through the shared GameManager.
 */
using UnityEngine;
using TMPro;

namespace Neolttwigi
{
    public class GameOver : MonoBehaviour
    {
        public TextMeshProUGUI scoreText;
        public TextMeshProUGUI successCountText;
        internal void ShowResult()
        {
            scoreText.text = $"{GameManager.instance.gamePlay.score:N0}<size=55%>점</size>";
            successCountText.text = $"총 {GameManager.instance.gamePlay.jumpSuccessCount}번의 널뛰기에\n성공했어요!";
        }
    }
}
