/*
 * Fills the end-screen texts. The first line is fixed, and the second is chosen by the powder
 * index read from GameStep_2, which is searched for under the GamePlay instance, including
 * inactive children.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BongseonhwaGame
{
    public class GameOver : MonoBehaviour
    {
        public TextMeshProUGUI finalMessage1;
        public TextMeshProUGUI finalMessage2;

        public void ShowScoreBoard()
        {
            GameStep_2 step2 = Bongseonhwa.GamePlay.instance.GetComponentInChildren<GameStep_2>(true);

            if (finalMessage1 != null)
                finalMessage1.text = "너무 예뻐요!";

            if (finalMessage2 != null)
            {
                // If no GameStep_2 is found, index 0 is used; any index other than 0 to 3 falls to
                // the default line.
                int powderIndex = step2 != null ? step2.GetSelectedPowderIndex() : 0;

                finalMessage2.text = powderIndex switch
                {
                    0 => "저도 손톱에 봉선화를\n물들이고 싶어요!",
                    1 => "근데 맛있는 카레\n냄새가 나요!",
                    2 => "근데 왠지 달콤한\n냄새가 나요!",
                    3 => "근데 조금 매운\n냄새가 나요!",
                    _ => "근데 왠지 맛있는\n냄새가 나요!"
                };
            }
        }
    }
}
