/*
 * Turns the results of the four making steps into a final score, a feedback message and a picture
 * of the chosen songpyeon shape. ShowScoreBoard reads each step component under GamePlay.instance
 * and maps each result to a tag and points: A from the filling count, B from the dough choice, C
 * from the steaming percentage. It joins the three tags into a key such as "A1+B1+C2" and looks
 * that key up in the message table built by the constructor. It reads the step components' state
 * directly, so it must run after they have recorded their selections.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SongpyeonMaking
{
    public class GameOver : MonoBehaviour
    {
        public List<Sprite> finalSpriteList;
        public Image finalImage;

        /// <summary>
        /// Joins the three tags with "+" so the key matches the table's format. Any combination not
        /// in the table returns the fixed fallback text, never null.
        /// </summary>
        public string GetCombinedMessage(string aTag, string bTag, string cTag)
        {
            string key = aTag + "+" + bTag + "+" + cTag; // 태그 조합을 문자열로 만듦
            if (messageDictionary.TryGetValue(key, out string message))
            {
                return message;
            }
            return "조합에 대한 메시지가 없습니다.";
        }

        /// <summary>
        /// Filled once in the constructor with all 18 combinations of A1–A3, B1–B2 and C1–C3
        /// (3×2×3).
        /// </summary>
        Dictionary<string, string> messageDictionary;
        internal void ShowScoreBoard()
        {
            int freshIngredientCount = GamePlay.instance.GetComponentInChildren<GameStep_1>(true).GetScore();
            bool isValidRiceFlourPortion = GamePlay.instance.GetComponentInChildren<GameStep_2>(true).GetScore();
            int cookingResult = GamePlay.instance.GetComponentInChildren<GameStep_4>(true).GetScore();
            int selectedSongpyeonShapeIndex = GamePlay.instance.GetComponentInChildren<GameStep_3>(true).GetSongpyeonShapeIndex();

            Debug.Log("정상 재료 갯수:" + freshIngredientCount);
            Debug.Log("정상 서브재료 유효 여부:" + isValidRiceFlourPortion);
            Debug.Log("송편 익힘 정도:" + cookingResult);
            Debug.Log("선택된 송편모양:" + selectedSongpyeonShapeIndex);

            string scoreTag1 = "";
            int scorePoint1 = 0;
            // The count comes from GameStep_1.GetScore. A count of 3 gives A1 for 40 points and 2
            // gives A2 for 20. Any other count, including 0 or 1, falls to A3 for 10.
            switch (freshIngredientCount)
            {
                case 2:
                    scoreTag1 = "A2";
                    scorePoint1 = 20;
                    break;

                case 3:
                    scoreTag1 = "A1";
                    scorePoint1 = 40;
                    break;

                default:
                    scoreTag1 = "A3";
                    scorePoint1 = 10;
                    break;
            }
            string scoreTag2 = "";
            int scorePoint2 = 0;
            // Only the exact dough pair accepted by GameStep_2.GetScore earns B1 (30); any other
            // pair is B2 (10).
            if (isValidRiceFlourPortion)
            {
                scoreTag2 = "B1";
                scorePoint2 = 30;
            }
            else
            {
                scoreTag2 = "B2";
                scorePoint2 = 10;
            }

            string scoreTag3 = "";
            int scorePoint3 = 0;
            // cookingResult is the steaming slider as a percentage from 0 to 150. Stopping at 6 of
            // 10 seconds gives 0.6×1.5 = 0.9, so 90 and C2 for 30 points. A value of 60 falls to
            // C1 and 120 to C3, both worth 10.
            if (cookingResult <= 70)
            {
                scoreTag3 = "C1";
                scorePoint3 = 10;
            }
            else if (cookingResult > 70 && cookingResult <= 100)
            {
                scoreTag3 = "C2";
                scorePoint3 = 30;
            }
            else
            {
                scoreTag3 = "C3";
                scorePoint3 = 10;
            }

            string message = GetCombinedMessage(scoreTag1, scoreTag2, scoreTag3);
            // The best case is 40+30+30 = 100 and the worst is 10+10+10 = 30. The "D2" format
            // below pads the score to at least two digits.
            int finalScore = scorePoint1 + scorePoint2 + scorePoint3;
            if (message == null) message = "";

            Debug.Log(message);

            // 결과 화면 표시
            transform.Find("Text_FinalScore").GetComponent<TextMeshProUGUI>().text = finalScore.ToString("D2");
            transform.Find("Message/Text_FinalMessage").GetComponent<TextMeshProUGUI>().text = message;
            // The step 3 shape index picks the sprite, so finalSpriteList must be ordered like the
            // shape buttons.
            finalImage.sprite = finalSpriteList[selectedSongpyeonShapeIndex];
            finalImage.SetNativeSize();
        }

        /// <summary>
        /// Builds the message table when the component is constructed, so lookups work without
        /// waiting for Awake or Start.
        /// </summary>
        public GameOver()
        {
            // 딕셔너리 초기화
            messageDictionary = new Dictionary<string, string>
        {
            { "A1+B1+C1", "맛있는데,\n조금 덜 찐 것 같아요!" },
            { "A1+B1+C2", "최고의 송편이에요!" },
            { "A1+B1+C3", "맛있는데,\n너무 오래 찐 것 같아요!" },
            { "A1+B2+C1", "반죽이 조금\n이상하고, 덜 찐 것 같아요!" },
            { "A1+B2+C2", "반죽이 조금\n이상하지만, 맛있어요!" },
            { "A1+B2+C3", "반죽이 조금\n이상하고, 너무 오래 찐 것 같아요!" },
            { "A2+B1+C1", "속 재료가 조금\n이상하고,\n덜 익은 것 같아요!" },
            { "A2+B1+C2", "속 재료가 조금\n이상하지만, 맛있어요!" },
            { "A2+B1+C3", "속 재료가 조금\n이상하고,\n너무 오래 찐 것 같아요!" },
            { "A2+B2+C1", "속 재료가 조금\n이상하고, 덜 찐 것 같아요!" },
            { "A2+B2+C2", "속 재료가 조금\n 것 같아요!" },
            { "A2+B2+C3", "속 재료와 반죽이\n조금 이상하고,\n너무 오래 찐 것 같아요!" },
            { "A3+B1+C1", "속 재료가 조금\n이상하고, 덜 찐 것 같아요!" },
            { "A3+B1+C2", "속 재료가 조금\n이상한 것 같아요!" },
            { "A3+B1+C3", "속 재료가 조금\n이상하고,\n너무 오래 찐 것 같아요!" },
            { "A3+B2+C1", "속 재료와 반죽이\n조금 이상하고,\n덜 찐 것 같아요!" },
            { "A3+B2+C2", "속 재료와 반죽이\n조금 이상한 것 같아요!" },
            { "A3+B2+C3", "속 재료와 반죽이\n조금 이상하고,\n너무 오래 찐 것 같아요!" }
        };
        }
    }
}
