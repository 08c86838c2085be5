/*
 * Builds the end-of-game result from the four step components found under GamePlay.instance. The
 * prep, ingredient and cooking scores are added to give the shown score, and each score is also
 * turned into a tag. The three tags form a key into a fixed table of messages. It then writes the
 * score and message into TextMeshPro labels under "Final", shows the bowl object picked in
 * GameStep_4, and switches decoration children on or off by the names of the chosen ingredients.
 * ShowScoreBoard reads live state, such as the cooking slider value and
 * GameStep_2.cookedIngredients, so it must run after those steps are played and before they are
 * reset.
 */
using System.Collections.Generic;
using DG.Tweening;
using Samgyetang;
using TMPro;
using UnityEngine;

namespace SamgyetangGame
{
    public class GameOver : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("체크 시 ShowScoreBoard에서 점수·태그 계산 결과를 콘솔에 출력합니다.")]
        private bool logScoreDebug = true;

        /// <summary>
        /// The index is clamped into range in ApplyFinalObjectsActive, so a selection past the end
        /// shows the last entry instead of failing.
        /// </summary>
        [Tooltip("그릇 디자인 등 최종 연출용 오브젝트. 인덱스는 GameStep_4 선택값과 대응.")]
        public List<GameObject> finalObjects;

        /// <summary>
        /// Optional: when it is unassigned, ShowScoreBoard skips both the positioning and the
        /// ingredient-based child toggling.
        /// </summary>
        public RectTransform decorationObject;

        // 태그 구조 A1/A2/A3 (재료), B1/B2 (손질), C1/C2/C3 (끓이기)
        // 조합 문자열 "A+B+C" → (점수, 메시지)
        private static readonly Dictionary<string, (int score, string message)> ComboTable = new Dictionary<string, (int, string)>
        {
            { "A1+B1+C1", (80,  "맛있는데, \n조금 덜 익은 것 같아요!") },
            { "A1+B1+C2", (100, "최고의 삼계탕이에요!") },
            { "A1+B1+C3", (80,  "맛있는데, \n너무 오래 익힌 것 같아요!") },
            { "A1+B2+C1", (60,  "닭 손질이 \n덜 되었고, \n덜 익은 것 같아요.") },
            { "A1+B2+C2", (80,  "닭 손질이 \n덜 된 것 같지만, \n속은 맛있어요.") },
            { "A1+B2+C3", (60,  "닭 손질이 \n덜 되었고, \n너무 오래 익힌 것 같아요.") },
            { "A2+B1+C1", (60,  "재료가 조금 \n이상하고, \n덜 익은 것 같아요.") },
            { "A2+B1+C2", (80,  "재료가 조금 \n이상하지만, \n맛있어요!") },
            { "A2+B1+C3", (60,  "재료가 조금 \n이상하고, \n너무 오래 익힌 것 같아요.") },
            { "A2+B2+C1", (40,  "재료랑 닭 손질 상태가 \n조금 이상하고, \n덜 익은 것 같아요.") },
            { "A2+B2+C2", (70,  "재료가 조금 이상하고, \n닭 손질이 덜 된 것 같아요.") },
            { "A2+B2+C3", (40,  "재료랑 닭 손질 상태가 \n조금 이상하고, \n너무 오래 익힌 것 같아요.") },
            { "A3+B1+C1", (50,  "재료가 이상하고, \n덜 익은 것 같아요.") },
            { "A3+B1+C2", (70,  "잘 익었지만, \n재료가 이상한 것 같아요.") },
            { "A3+B1+C3", (50,  "재료가 이상하고, \n너무 오래 익힌 것 같아요.") },
            { "A3+B2+C1", (30,  "재료랑 닭 손질 상태가 \n조금 이상하고, \n덜 익은 것 같아요.") },
            { "A3+B2+C2", (50,  "재료랑 닭 손질 상태가 \n조금 이상한 것 같아요.") },
            { "A3+B2+C3", (30,  "재료랑 닭 손질 상태가 \n조금 이상하고, \n너무 오래 익힌 것 같아요.") },
        };

        /// <summary>
        /// The key is built as ingredient tag, prep tag, then cooking tag (A+B+C). For example,
        /// prep 30 gives B1, ingredients 40 gives A1 and a slider at 0.9 gives C2, so the key is
        /// "A1+B1+C2" with the 100-point message, and the shown score is 30+40+30 = 100. ComboTable
        /// has all 18 combinations that the three tag methods can return.
        /// </summary>
        public void ShowScoreBoard()
        {
            // The true argument makes GetComponentInChildren search inactive objects too, so steps
            // hidden after they were played are still found; a step that is absent makes the calls
            // below throw.
            GameStep_1 step1 = GamePlay.instance.GetComponentInChildren<GameStep_1>(true);
            GameStep_2 step2 = GamePlay.instance.GetComponentInChildren<GameStep_2>(true);
            GameStep_3 step3 = GamePlay.instance.GetComponentInChildren<GameStep_3>(true);
            GameStep_4 step4 = GamePlay.instance.GetComponentInChildren<GameStep_4>(true);

            int prepScore       = step1.GetScore();  // B 태그용
            int ingredientScore = step2.GetScore();  // A 태그용
            int cookingScore    = step3.GetScore();
            int bowlDesignIndex = step4.GetBowlDesignIndex();

            // 표시 점수 = 세 단계 점수의 합
            int displayScore = prepScore + ingredientScore + cookingScore;

            string prepTag       = GetPrepTag(prepScore);
            string ingredientTag = GetIngredientTag(ingredientScore);
            // The cooking tag is read from the slider directly, not derived from cookingScore;
            // both use the same 0.71 and 1.0 thresholds.
            string cookingTag    = step3.GetCookingTierTag();

            string comboKey = ingredientTag + "+" + prepTag + "+" + cookingTag;

            string message;
            int comboScore;
            if (ComboTable.TryGetValue(comboKey, out var result))
            {
                message    = result.message;
                comboScore = result.score;
            }
            else
            {
                message = "조합에 대한 메시지가 없습니다.";
                // On an unknown key the shown score is zeroed too, so the label reads 0 beside the
                // fallback message.
                displayScore = 0;
                comboScore = 0;
            }

            if (logScoreDebug)
            {
                Debug.Log(
                    $"[삼계탕 GameOver] 점수: 손질={prepScore}, 재료={ingredientScore}, 끓이기={cookingScore}, 합계(단계합)={prepScore + ingredientScore + cookingScore}" +
                    $" | 표시점수={displayScore}" +
                    $" | 태그 재료={ingredientTag}, 손질={prepTag}, 끓이기={cookingTag} | comboKey={comboKey}" +
                    $" | 콤보테이블점수={comboScore} | 그릇인덱스={bowlDesignIndex}",
                    this);
            }

            // transform.Find needs these exact child paths under this object; if a path is absent,
            // Find returns null and .gameObject throws.
            GameObject finalScore = transform.Find("Final/Text_FinalScore").gameObject;
            finalScore.GetComponent<TextMeshProUGUI>().text = displayScore.ToString();

            GameObject finalMessage = transform.Find("Final/Message/Text_FinalMessage").gameObject;
            finalMessage.GetComponent<TextMeshProUGUI>().text = message;

            // The bowl index and the picked ingredients drive both the final object choice and the
            // decoration below.
            ApplyFinalObjectsActive(bowlDesignIndex, step2.cookedIngredients);

            if (decorationObject != null)
            {
                decorationObject.gameObject.SetActive(true);

                // Bowl designs 3 and 2 move the decoration to their own fixed anchored offsets.
                // Every other index, including out-of-range ones, resets it to the origin, so an
                // offset from an earlier call does not linger.
                if (bowlDesignIndex == 3)
                {
                    decorationObject.anchoredPosition = new Vector2(0f, 113f);
                }
                else if (bowlDesignIndex == 2)
                {
                    decorationObject.anchoredPosition = new Vector2(66f, 170f);
                }
                else
                {
                    decorationObject.anchoredPosition = new Vector2(0f, 0f);
                }

                // 직계 자식 이름이 cookedIngredients(재료 문자열)와 일치할 때만 활성화
                SetDecorationChildrenActiveByIngredients(decorationObject, step2.cookedIngredients);
            }
        }

        /// <summary>
        /// <see cref="finalObjects"/> 중 선택된 하나만 켜고, 나머지는 끕니다.
        /// 켜진 오브젝트의 하위 0번 자식은 재료에 초콜릿이 포함된 경우에만 켭니다.
        /// </summary>
        private void ApplyFinalObjectsActive(int selectedIndex, IList<string> cookedIngredients)
        {
            if (finalObjects == null || finalObjects.Count == 0)
            {
                return;
            }

            // For example, selectedIndex 5 with 3 objects gives 2, and -1 gives 0.
            int idx = Mathf.Clamp(selectedIndex, 0, finalObjects.Count - 1);
            // lutSetup is true only when the exact string "초콜릿" is among the picked ingredients; a
            // null list counts as none.
            bool lutSetup = cookedIngredients != null
                && cookedIngredients.Contains("초콜릿");

            for (int i = 0; i < finalObjects.Count; i++)
            {
                if (finalObjects[i] == null)
                {
                    continue;
                }

                bool on = i == idx;
                finalObjects[i].SetActive(on);

                // Only the selected object's first child is switched; children of hidden objects
                // keep whatever state they had.
                if (on && finalObjects[i].transform.childCount > 0)
                {
                    finalObjects[i].transform.GetChild(0).gameObject.SetActive(lutSetup);
                }
            }
        }

        /// <summary>
        /// root의 직계 자식 중 이름이 재료 이름과 일치하는 것만 켜고, 나머지는 끕니다.
        /// </summary>
        private static void SetDecorationChildrenActiveByIngredients(
            RectTransform root,
            IList<string> cookedIngredients)
        {
            // Every direct child is set, so any child whose name is not an exact picked ingredient
            // name is turned off.
            var set = cookedIngredients != null
                ? new HashSet<string>(cookedIngredients)
                : new HashSet<string>();
            foreach (Transform child in root)
            {
                child.gameObject.SetActive(set.Contains(child.name));
            }
        }

        /// <summary>손질(B): 30점일 때만 B1, 그 외 B2</summary>
        private static string GetPrepTag(int prepScore)
        {
            // GameStep_1.GetScore returns 0, 10 or 30, so only a fully finished prep reaches B1.
            return prepScore >= 30 ? "B1" : "B2";
        }

        /// <summary>재료(A): 40 이상 → A1, 20 → A2, 그 외 → A3</summary>
        private static string GetIngredientTag(int ingredientScore)
        {
            // GameStep_2.GetScore yields 40, 20 or 10, so a score of 10 falls through to A3.
            if (ingredientScore >= 40) return "A1";
            if (ingredientScore == 20) return "A2";
            return "A3";
        }
    }
}
