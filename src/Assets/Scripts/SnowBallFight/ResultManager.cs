/*
 * Shows a survival time given in seconds as zero-padded minutes:seconds in two text fields, and
 * passes the reset button on to the shared GameManager instance.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SnowBallFight
{
    public class ResultManager : MonoBehaviour
    {
        public TextMeshProUGUI timeText;
        public TextMeshProUGUI timeTextDetail;
        
        void Start()
        {
            
        }
        
        /// <summary>
        /// 생존 시간 표시
        /// </summary>
        public void SetData(float survivalTime)
        {
            // For 125.7 seconds, minutes is 2 and seconds is floor(5.7) = 5, shown as 02:05;
            // fractions are dropped, not rounded.
            int minutes = Mathf.FloorToInt(survivalTime / 60f);
            int seconds = Mathf.FloorToInt(survivalTime % 60f);
            
            timeTextDetail.text = string.Format("{0:00}:{1:00}의 시간을\n기록했어요!", minutes, seconds);
            timeText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
        }

        /// <summary>
        /// 다시 하기 버튼 클릭
        /// </summary>
        public void OnResetButton()
        {
            GameManager.instance.OnResetButton();
        }
    }
} 
