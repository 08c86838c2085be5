/*
 * Fills the result panel for either mode. SetData shows one player's count and play time and hides
 * the winner line. SetTwoPlayerData shows both records and a winner. The reset button goes back
 * through GameManager.instance.
 */
using UnityEngine;
using TMPro;

namespace GrainHarvest
{
    public class ResultManager : MonoBehaviour
    {
        public TextMeshProUGUI countText;
        public TextMeshProUGUI timeText;
        [Tooltip("2인용 승자 문구")]
        public TextMeshProUGUI winnerText;

        public void SetData(int count, float elapsedTime)   // 1인용: 타작한 갯수 및 플레이 시간
        {
            winnerText.gameObject.SetActive(false);
            countText.text = $"{count:N0}개";

            // For 125.7 seconds, min = 2 and sec = 5, shown as 02:05.
            int min = Mathf.FloorToInt(elapsedTime / 60);
            int sec = Mathf.FloorToInt(elapsedTime % 60);

            timeText.text = string.Format("{0:00}:{1:00} 동안\n타작했어요!", min, sec);
        }

        public void SetTwoPlayerData(int p1Wins, int p1Losses, int p2Wins, int p2Losses)   // 2인용: 승패 기록과 승자
        {
            winnerText.gameObject.SetActive(true);
            // 1P is named only with strictly more wins; equal wins show 2P.
            winnerText.text = p1Wins > p2Wins ? "1P 승리" : "2P 승리";
            countText.text = $"1P {p1Wins}승{p1Losses}패\n2P {p2Wins}승{p2Losses}패";
            timeText.text = "";
        }

        public void OnResetButton()
        {
            GameManager.instance.OnResetButton();
        }
    }
}
