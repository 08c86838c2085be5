using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuizKing
{
    public class QuizKingGameOver : MonoBehaviour
    {
        [Header("결과 문구")]
        public TextMeshProUGUI resultMessageText;

        [Header("순위 캐릭터 (NPC1 → NPC2 → Player 순)")]
        [Tooltip("NPC1 캐릭터 오브젝트. 하위 TextMeshProUGUI에 순위(예: 1등) 표시.")]
        public GameObject npc1Character;
        [Tooltip("NPC2 캐릭터 오브젝트. 하위 TextMeshProUGUI에 순위 표시.")]
        public GameObject npc2Character;
        [Tooltip("플레이어 캐릭터 오브젝트. 하위 TextMeshProUGUI에 순위 표시.")]
        public GameObject playerCharacter;

        /// <summary>
        /// 게임 종료 시 플레이어 결과(점수, 등수)와 총 3명 순위를 넘겨 표시합니다.
        /// 3등인 사람은 이미지를 보이게 하고, 나머지는 TMP 텍스트(예: 1등)를 보입니다.
        /// </summary>
        public void ShowResult(string npc1Rank, string npc2Rank, string playerRank, int playerScore)
        {
            ApplyResultMessage(playerScore, playerRank);
            SetRankOnCharacter(npc1Character, npc1Rank);
            SetRankOnCharacter(npc2Character, npc2Rank);
            SetRankOnCharacter(playerCharacter, playerRank);
        }

        /// <summary>순위 라벨(1~99)을 "1등" 형식으로 반환.</summary>
        public static string FormatRankLabel(int place)
        {
            // Out-of-range places are clamped, so 0 gives "1등" and 150 gives "99등".
            return Mathf.Clamp(place, 1, 99) + "등";
        }

        private void ApplyResultMessage(int playerScore, string playerRank)
        {
            if (resultMessageText != null)
            {
                resultMessageText.text = BuildPlayerResultMessage(playerScore, playerRank);
            }
        }

        private static string BuildPlayerResultMessage(int playerScore, string playerRank)
        {
            // A null or empty rank leaves an empty slot in the sentence.
            string rankDisplay = string.IsNullOrEmpty(playerRank) ? string.Empty : playerRank;
            return string.Format("퀴즈왕 선발대회에서 {0}점을\n획득해서, {1}이 되었어요", playerScore, rankDisplay);
        }

        private static void SetRankOnCharacter(GameObject characterRoot, string rank)
        {
            if (characterRoot == null)
            {
                return;
            }

            string rankSafe = rank ?? string.Empty;
            // Exact string match, so callers must build rank strings with FormatRankLabel; any
            // other form, such as "3위", never shows the third-place image.
            bool isThirdPlace = rankSafe == FormatRankLabel(3); // 3등 = 「이미지로 표시」

            // 캐릭터 루트나 하위의 Image를 찾아서 3등일 때만 이미지를 보이게 함
            Image rootImage = characterRoot.GetComponent<Image>();
            Transform rootTransform = characterRoot.transform;

            // 3등일 때 보이게 할 이미지(하위의 첫 번째 자식 Image)
            if (isThirdPlace)
            {
                // 루트에 Image가 있으면 끄고, 하위에서 이미지를 찾아 켬
                if (rootImage != null)
                {
                    rootImage.enabled = false;
                }

                for (int i = 0; i < rootTransform.childCount; i++)
                {
                    Transform child = rootTransform.GetChild(i);
                    Image childImage = child.GetComponent<Image>();
                    if (childImage != null)
                    {
                        // Only the child at index 0 is shown and every other child Image is
                        // hidden. If that first child has no Image, nothing is shown.
                        childImage.enabled = i == 0; // 첫 번째 자식을 3등 이미지로 간주
                    }
                }
            }
            else
            {
                // 3등이 아니면: 캐릭터 이미지 켬, 3등 이미지 끔
                if (rootImage != null)
                {
                    rootImage.enabled = true;
                }

                // Every child Image is hidden here, not only the first.
                for (int i = 0; i < rootTransform.childCount; i++)
                {
                    Transform child = rootTransform.GetChild(i);
                    Image childImage = child.GetComponent<Image>();
                    if (childImage != null)
                    {
                        childImage.enabled = false; // 3등 이미지(첫 자식) 숨김
                    }
                }
            }

            // 하위에 TMP_Text가 있으면 순위(예: 1등) 표시
            var rankText = characterRoot.GetComponentInChildren<TextMeshProUGUI>(true);
            // The search includes the root and inactive children, and takes the first match. The
            // label is written even for third place.
            if (rankText != null)
            {
                rankText.text = rankSafe;
            }
        }

        /// <summary>
        /// 게임 오버 쪽에서 다시 시작 버튼에 연결.
        /// 실제 재시작 로직은 QuizKingGameManager로 위임.
        /// </summary>
        public void OnReStartButton()
        {
            // Without a manager instance the button does nothing.
            if (QuizKingGameManager.instance != null)
            {
                QuizKingGameManager.instance.OnReStartButton();
            }
        }
    }
}
