/*
 * Shows the summed time of cleared stages as minutes and seconds, and returns to the intro from
 * its home button.
 */
using TMPro;
using UnityEngine;

namespace Weeding
{
    public class ResultManager : MonoBehaviour
    {

        public TextMeshProUGUI totalTimeText;   // 총 소요 시간

        void Start()
        {

        }

        public void SetShow(float totalTime)
        {
            // 412.8 seconds gives 6 and 52, shown as "06분 52초".
            int minutes = Mathf.FloorToInt(totalTime / 60);
            int seconds = Mathf.FloorToInt(totalTime % 60);
            totalTimeText.text = string.Format("총 {0:00}분 {1:00}초 만에\n벌초를 성공했어요!",
                                                minutes, seconds);
        }

        public void OnHomeButton()
        {
            GameManager.instance.setState(GameManager.GameState.Intro);
        }
    }
}
