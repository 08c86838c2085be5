/*
 * Runs the top-level flow of a step-based game and builds its final score screen.
 * HwajeonGameManager keeps a static instance and loads two tuning values from a streaming-assets
 * text file on Awake. It switches between intro, play and result panels, starting GamePlay or the
 * GameOver score board as each one is shown. On the result screen, GameOver reads the finished
 * step components found under GamePlay.instance and copies the step-4 decoration sprites. It turns
 * the withered-flower count, seasoning choice and cooking slider into A, B and C tags, then looks
 * up the joined key in a fixed table for the shown score and message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Hwajeon;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Hwajeon
{
    public class HwajeonGameManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake only; a later manager leaves it pointing at the first one but
        /// still loads its own settings.
        /// </summary>
        public static HwajeonGameManager instance;

        /// <summary>
        /// Resolved under Application.streamingAssetsPath, so the file must ship in the
        /// StreamingAssets folder.
        /// </summary>
        private const string SettingRelativePath = "Hwajeon/setting.txt";

        public GameObject introPanel;
        public GameObject manualPanel;
        public GamePlay gamePlay;
        public HwajeonGame.GameOver gameOver;

        /// <summary>
        /// Filled by LoadSetting: defaults of 10 and 30, then overridden by the settings file;
        /// values of zero or below fall back to the defaults.
        /// </summary>
        public int cooking_duration;
        public int cook_shake_count;

		public GameState currentState;

        public enum GameState
        {
            Intro = 0,
            Play = 1,
            Result = 2,
        }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            
            // Runs before Start, so on desktop the values are ready before the first SetState. On
            // WebGL they arrive later from a coroutine, and the defaults hold until the request
            // finishes.
            LoadSetting();
        }

        private void Start()
        {
            SetState(GameState.Intro);
        }

        public void SetState(GameState newState)
        {
            // Every managed panel is hidden first, so exactly one of intro, play or result is
            // visible afterwards; the manual panel is also closed on each change.
            introPanel.SetActive(false);
            manualPanel.SetActive(false);
            gamePlay.gameObject.SetActive(false);
            gameOver.gameObject.SetActive(false);

            currentState = newState;

            switch (currentState)
            {
                case GameState.Intro:
                    introPanel.SetActive(true);
                    break;
                case GameState.Play:
                    gamePlay.gameObject.SetActive(true);
                    // StartGame runs on every entry to Play, so a restart goes back through Intro
                    // and then starts a fresh game.
                    gamePlay.StartGame();
                    break;
                case GameState.Result:
                    gameOver.gameObject.SetActive(true);
                    gameOver.ShowScoreBoard();
                    break;
            }
        }

        public void OnClickGameOver()
        {
            SetState(GameState.Result);
        }

        public void OnStartButton()
        {
            SetState(GameState.Play);
        }

        public void OnReStartButton()
        {
            SetState(GameState.Intro);
        }

        public void ShowManual()
        {
            manualPanel.SetActive(true);
        }

        public void HideManual()
        {
            manualPanel.SetActive(false);
        }

		#region 세팅 파일
        /// <summary>
        /// Defaults are written before any read so that a missing file, a failed request or a file
        /// lacking a key still leaves usable values.
        /// </summary>
        private void LoadSetting()
        {
            cooking_duration = 10;
            cook_shake_count = 30;

            string filePath = Path.Combine(Application.streamingAssetsPath, SettingRelativePath);
            // WebGL builds cannot read StreamingAssets through File, so the path is fetched as a
            // web request instead.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                StartCoroutine(LoadSettingWebGL(filePath));
            }
            else if (File.Exists(filePath))
            {
                string[] lines = File.ReadAllLines(filePath);
                ParseSettingData(lines);
            }
            else
            {
                Debug.LogWarning("설정 파일을 찾을 수 없습니다. 기본값을 사용합니다: " + filePath);
            }
        }

        private IEnumerator LoadSettingWebGL(string filePath)
        {
            // web에서 설정 읽기
            using UnityWebRequest www = UnityWebRequest.Get(filePath);
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                // Splitting on '\n' alone leaves any '\r' on each line; ParseSettingData trims
                // keys and values, which removes it.
                string[] lines = www.downloadHandler.text.Split('\n');
                ParseSettingData(lines);
                Debug.Log("Hwajeon 설정파일 적용 완료");
            }
            else
            {
                Debug.LogWarning("설정 파일 로드 실패. 기본값을 사용합니다: " + www.error);
            }
        }

        private void ParseSettingData(string[] lines)
        {
            foreach(var line in lines)
            {
                // Any line containing '#' anywhere is skipped whole, not just from the '#' onward,
                // along with blank lines.
                if (line.Contains("#") || string.IsNullOrWhiteSpace(line))
                    continue;

                // Either '|' or '=' separates key from value, so "cooking_duration=12" and
                // "cooking_duration | 12" both give the key cooking_duration and the value 12.
                string[] parts = line.Split(new char[] { '|', '=' });
                if(parts.Length >= 2)
                {
                    string key = parts[0].Trim().ToLower();
                    string value = parts[1].Trim().ToLower();

                    if (key.Equals("cooking_duration"))
                    {
                        // int.Parse throws FormatException on non-numeric text, which ends
                        // parsing, so keys on later lines are not applied.
                        cooking_duration = int.Parse(value);
                    }

                    if (key.Equals("cook_shake_count"))
                    {
                        cook_shake_count = int.Parse(value);
                    }
                }
            }

            // A parsed 0 or a negative value is replaced here, after all lines are read, so both
            // settings stay positive.
            if(cooking_duration <= 0)
            {
                cooking_duration = 10;
            }

            if(cook_shake_count <= 0)
            {
                cook_shake_count = 30;
            }
        }

        #endregion
    }
}

namespace HwajeonGame
{
    /// <summary>
    /// Result screen that scores the finished run from the step components under GamePlay.instance
    /// and shows a sprite, score and message.
    /// </summary>
    public class GameOver : MonoBehaviour
    {
        /// <summary>
        /// Indexed by GetFinalObjectsListIndexFromDonenessTag; a shorter list makes higher indexes
        /// clamp to its last entry.
        /// </summary>
        [Tooltip("최종 결과 이미지용 스프라이트. C1→0, C2→1, C3→2 (익힘 구간).")]
        public List<Sprite> finalObjects;

        public Image finalImage;
        /// <summary>
        /// Filled in order from the step-4 flowers; extra images beyond the flower count keep their
        /// current sprite.
        /// </summary>
        public List<Image> decorationImages;

        public TextMeshProUGUI finalScoreText;
        public TextMeshProUGUI finalMessageText;

        [SerializeField]
        [Tooltip("체크 시 ShowScoreBoard에서 점수·태그 계산 결과를 콘솔에 출력합니다.")]
        private bool logScoreDebug = true;

        /// <summary>확정 전(Game 씬) 꽃 꾸미기 슬롯 스프라이트를 GameOver 장식 Image에 복사.</summary>
        private void ApplyDecorationSpritesFromStep4()
        {
            // Each guard returns quietly, leaving the decoration images unchanged when there is no
            // step 4 or no target images.
            if (decorationImages == null || decorationImages.Count == 0)
                return;
            if (GamePlay.instance == null)
                return;
            GameStep_4 step4 = GamePlay.instance.GetComponentInChildren<GameStep_4>(true);
            if (step4 == null)
                return;
            List<HwajeonStep4FlowerDragItem> flowers = step4.GetDecorationFlowerDragItemsInHierarchyOrder();
            // Pairs by position: with 3 images and 5 flowers, only the first 3 flowers in
            // hierarchy order are copied.
            int count = Mathf.Min(decorationImages.Count, flowers.Count);
            for (int i = 0; i < count; i++)
            {
                Image dst = decorationImages[i];
                HwajeonStep4FlowerDragItem src = flowers[i];
                if (dst == null || src == null || src._flowerImage == null)
                    continue;
                Debug.Log($"ApplyDecorationSpritesFromStep4: {src._flowerType} {src._flowerImage.sprite}");
                dst.sprite = src._flowerImage.sprite;
                dst.SetNativeSize();
            }
        }

        public void ShowScoreBoard()
        {
            // Runs first so the decorations are set even though the score lookup below needs step1
            // and step3 to be present.
            ApplyDecorationSpritesFromStep4();

            // 완성본 꽃·주조제·익힘 태그(GamePlay 단계별)
            GameStep_1 step1 = GamePlay.instance.GetComponentInChildren<GameStep_1>(true);
            // step1 and step3 are dereferenced later with no null check, so both must exist under
            // GamePlay. A missing step5 counts as slider 0, which gives C1.
            GameStep_3 step3 = GamePlay.instance.GetComponentInChildren<GameStep_3>(true);
            GameStep_5 step5 = GamePlay.instance.GetComponentInChildren<GameStep_5>(true);

            (string aTag, int flowerScore) = GetFlowerTagAndScore(step1);

            string bTag = GetSeasoningTag(step3);
            float sliderValue = step5 != null ? step5.GetCookingProgressSliderValue() : 0f;
            (string cTag, int donenessScore) = GetDonenessTagAndScore(sliderValue);
            // Example: 1 withered flower gives A2, sugar gives B1, slider 0.85 gives C2, so the
            // key is "A2+B1+C2".
            string comboKey = aTag + "+" + bTag + "+" + cTag;

            // 표시 점수 = 꽃 기본점(시듦) + 익힘 기본점, 조합 표에 있으면 표의 점수 사용
            int displayScore = Mathf.Clamp(flowerScore + donenessScore, 0, 100);
            // The summed score is a fallback; a table hit replaces both score and message. In the
            // example, 30 + 50 = 80, and the table entry also gives 80.
            string finalMessage;
            if (ComboTable.TryGetValue(comboKey, out var comboValue))
            {
                finalMessage = comboValue.message;
                displayScore = comboValue.score;
            }
            else
                finalMessage = "조합에 대한 메시지가 없습니다.";

            if (logScoreDebug)
            {
                Debug.Log(
                    "[화전 GameOver] comboKey=" + comboKey
                    + " | 꽃=" + aTag + "(" + flowerScore + ") | 간=" + bTag
                    + " | 익힘=" + cTag + "(" + donenessScore + "), slider=" + sliderValue.ToString("F2")
                    + " | 합산점수=" + displayScore,
                    this);
            }

            if (finalScoreText != null)
                finalScoreText.text = displayScore >= 100 ? displayScore.ToString() : displayScore.ToString("00");
            if (finalMessageText != null)
                finalMessageText.text = finalMessage;

            // Passes 0 when the list is missing so the index stays valid; ApplyFinalImageSprite
            // then returns without a sprite.
            int spriteIndex = GetFinalObjectsListIndexFromDonenessTag(cTag, finalObjects != null ? finalObjects.Count : 0);
            ApplyFinalImageSprite(spriteIndex);
        }

        /// <summary>익힘 태그만 사용: C1→0, C2→1, C3→2.</summary>
        private static int GetFinalObjectsListIndexFromDonenessTag(string cTag, int listCount)
        {
            // With an empty list, 0 is returned; any tag other than C2 or C3 also maps to 0.
            if (listCount <= 0)
                return 0;
            int first = 0;
            if (cTag == "C2")
                first = 1;
            else if (cTag == "C3")
                first = 2;
            // Clamped to the list, so with only 2 sprites C3 shows the second one.
            return Mathf.Clamp(first, 0, listCount - 1);
        }

        private void ApplyFinalImageSprite(int spriteIndex)
        {
            if (finalImage == null || finalObjects == null || finalObjects.Count == 0)
                return;

            // Clamps again so an index from any caller stays inside the list.
            int index = Mathf.Clamp(spriteIndex, 0, finalObjects.Count - 1);
            Sprite sprite = finalObjects[index];
            if (sprite == null)
                return;

            finalImage.sprite = sprite;
            finalImage.SetNativeSize();
        }

        /// <summary>
        /// Fewer withered flowers means a higher tag and base score: 0 gives A3 with 50, 1 gives A2
        /// with 30, and 2 or more give A1 with 20.
        /// </summary>
        private static (string tag, int score) GetFlowerTagAndScore(GameStep_1 step1)
        {
            int witheredCount = step1.GetWitheredFlowerSelectionCount();
            return witheredCount switch
            {
                >= 2 => ("A1", 20),
                1   => ("A2", 30),
                _   => ("A3", 50),
            };
        }

        /// <summary>설탕을 선택하면 B1, 소금만 선택하면 B2, 둘 다 없으면 B1로 취급합니다.</summary>
        private static string GetSeasoningTag(GameStep_3 step3)
        {
            // Sugar wins when both are chosen, so B2 needs salt without sugar.
            bool useSweet = step3.HasSelectedSugar;
            bool useSavory = step3.HasSelectedSalt;
            if (useSweet)
                return "B1";
            if (useSavory)
                return "B2";
            return "B1";
        }

        /// <summary>익힘 태그와 기본 점수만 결정합니다(시듦 태그와 섞이지 않음).</summary>
        private static (string tag, int score) GetDonenessTagAndScore(float sliderValue)
        {
            // Bounds are inclusive: 0.7 gives C1, 0.71 through 1.0 give C2, and only values above
            // 1 give C3.
            if (sliderValue <= 0.7f)
                return ("C1", 30);
            if (sliderValue <= 1f)
                return ("C2", 50);
            return ("C3", 30);
        }


        /// <summary>
        /// Holds one entry for each of the 3 × 2 × 3 tag combinations the helpers above can return;
        /// keys must match the "A+B+C" format built in ShowScoreBoard exactly.
        /// </summary>
        private static readonly Dictionary<string, (int score, string message)> ComboTable =
            new Dictionary<string, (int, string)>
            {
                // 불충분 조건
                { "A1+B1+C1", (50, "꽃이 너무 시들시들하고,\n전이 덜 익었어요.") },
                { "A1+B1+C2", (70, "꽃이 시들시들하지만,\n달콤하게 잘 부쳤어요.") },
                { "A1+B1+C3", (50, "꽃이 너무 시들시들하고,\n전을 너무 오래 익혔어요.") },
                { "A1+B2+C1", (50, "꽃이 너무 시들시들하고,\n전이 덜 익었어요.") },
                { "A1+B2+C2", (70, "꽃이 시들시들하지만,\n짭짤하게 잘 부쳤어요.") },
                { "A1+B2+C3", (50, "꽃이 너무 시들시들하고,\n전을 너무 오래 익혔어요.") },
                // 보통 조건
                { "A2+B1+C1", (60, "꽃이 조금 시들시들하고,\n전이 덜 익었어요.") },
                { "A2+B1+C2", (80, "꽃이 조금 시들시들하지만,\n달콤하게 잘 부쳤어요!") },
                { "A2+B1+C3", (60, "꽃이 조금 시들시들하고,\n전을 너무 오래 익혔어요.") },
                { "A2+B2+C1", (60, "꽃이 조금 시들시들하고,\n전이 덜 익었어요.") },
                { "A2+B2+C2", (80, "꽃이 조금 시들시들하지만,\n감칠맛나게 잘 부쳤어요!") },
                { "A2+B2+C3", (60, "꽃이 조금 시들시들하고,\n전을 너무 오래 익혔어요.") },
                // 높음 조건
                { "A3+B1+C1", (80, "전이 덜 익었지만,\n꽃이 예쁘고 달콤해요!") },
                { "A3+B1+C2", (100, "꽃이 예쁘고,\n맛이 달콤한\n최고의 전이에요!") },
                { "A3+B1+C3", (80, "전을 너무 많이 익혔지만,\n꽃이 예쁘고 달콤해요!") },
                { "A3+B2+C1", (80, "전이 덜 익었지만,\n꽃이 예쁘고\n간이 적절해요!") },
                { "A3+B2+C2", (100, "꽃이 예쁘고,\n간이 적절한\n최고의 전이에요!") },
                { "A3+B2+C3", (80, "전을 너무 많이 익혔지만,\n꽃이 예쁘고 간이 적절해요!") },
            };
    }
}
