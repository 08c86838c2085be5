/*
 * Shows the end screen: reads the accumulated score from GamePlay, or uses 0 when GamePlay is
 * absent, toggles the success or fail sign, and prints the total.
 */
using TMPro;
using UnityEngine;

namespace KongbokgiGame
{
    public class GameOver : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI finalScoreText;
        public GameObject signSuccess;
        public GameObject signFail;

        public void ShowScoreBoard()
        {
            var finalScore = 0;
            if (Kongbokgi.GamePlay.instance != null)
            {
                finalScore = Kongbokgi.GamePlay.instance.AccumulatedScore;
            }

            // Zero and negative scores both show the fail sign.
            if (finalScore > 0)
            {
                signSuccess.SetActive(true);
                signFail.SetActive(false);
            }
            else
            {
                signSuccess.SetActive(false);
                signFail.SetActive(true);
            }

            if (finalScoreText != null)
            {
                finalScoreText.text = $"총 {finalScore}점을\n획득했어요!";
            }
        }
    }
}
