/*
 * Drives the top-level screens of the color matching game through SetState, which hides every
 * panel and then shows only those for the new state. Awake keeps the first instance as the static
 * accessor and loads setting.txt from streaming assets. That file can override cylinderCount and
 * supply a stage clear message for each ItemType. The button handlers only call SetState. Entering
 * Result reads the elapsed time, completed count and used types from gamePlay and passes them to
 * resultManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;

namespace ColorMatchingGame
{
    public class GameManager :MonoBehaviour
    {
        /// <summary>
        /// Set by the first GameManager to run Awake; later instances leave it unchanged.
        /// </summary>
        public static GameManager instance;

        public GameObject introPanel;
        public GameObject manualPanel;

        [Tooltip("스테이지 클리어 후 결과 메시지 뷰 (GamePlay와 Result 사이). 비어 있으면 GamePlay의 stageResultView만 사용")]
        public GameObject stageResultPanel;

        public GameState currentState;
        public GamePlay gamePlay;
        public ResultManager resultManager;

        public enum GameState
        {
            Intro,
            Play,
            Result
        }

        public const int SLOT_COUNT_PER_CYLINDER = 5;
        /// <summary>
        /// On WebGL the override arrives only after the web request finishes, a later frame than
        /// Awake, so code that reads the value in Start can still see 5.
        /// </summary>
        public int cylinderCount = 5; // setting.txt로 오버라이드 가능
        /// <summary>
        /// Keyed by the ItemType parsed from stage_result_ lines; a later line for the same type
        /// overwrites an earlier one.
        /// </summary>
        private Dictionary<ItemType, string> stageResultMessages = new Dictionary<ItemType, string>();


        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }

            LoadSetting();
        }

        // Use this for initialization
        void Start()
        {
            SetState(GameState.Intro);
        }

        public void SetState(GameState newState)
        {
            // Everything is hidden first so that only the new state's panels end up visible,
            // whatever state came before.
            introPanel.SetActive(false);
            manualPanel.SetActive(false);
            if (stageResultPanel != null) stageResultPanel.SetActive(false);
            gamePlay.gameObject.SetActive(false);
            resultManager.gameObject.SetActive(false);

            currentState = newState;

            switch (currentState)
            {
                case GameState.Intro:
                    introPanel.SetActive(true);
                    break;

                case GameState.Play:
                    gamePlay.gameObject.SetActive(true);
                    gamePlay.StartGame();
                    break;

                case GameState.Result:
                    // gamePlay stays active alongside resultManager, and its gameState picks the
                    // branch: a non-fail result shows stageResultPanel, while MissionFail hides
                    // stageResultView instead.
                    gamePlay.gameObject.SetActive(true);
                    resultManager.gameObject.SetActive(true);
                    bool isFail = gamePlay.gameState == GamePlay.PlayState.MissionFail;
                    if (!isFail)
                    {
                        if (stageResultPanel != null) stageResultPanel.SetActive(true);
                    }
                    else if (gamePlay.stageResultView != null)
                        gamePlay.stageResultView.Hide();

                    resultManager.SetData(gamePlay.GetElapsedTime(), gamePlay.GetCompletedBottleCount(), gamePlay.usedTargetTypes, isFail);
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

        public void OnResetButton()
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

            // Resumes only when the manual was closed during Play; from Intro, closing it just
            // hides the panel.
            if (gamePlay != null && currentState == GameState.Play)
            {
                gamePlay.ResumeGame();
            }
        }

        void LoadSetting()
        {

            string path = Path.Combine(Application.streamingAssetsPath , "MatchingGame/setting.txt");

            // WebGL builds cannot read streaming assets with System.IO, so there the file is
            // fetched with UnityWebRequest inside a coroutine.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                StartCoroutine(LoadSettingWebGL(path));
            }
            else if (File.Exists(path))
            {
                string[] lines = File.ReadAllLines(path);
                ParseSettingData(lines);
            }
            else
            {
                Debug.LogWarning("설정 파일을 찾을 수 없습니다. 기본값을 사용합니다: " + path);
            }
        }

        System.Collections.IEnumerator LoadSettingWebGL(string filePath)
        {
			using UnityWebRequest www = UnityWebRequest.Get(filePath);
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                // Splitting on '\n' can leave a trailing '\r' on each line; the Trim calls in
                // ParseSettingData remove it from keys and messages.
                string[] lines = www.downloadHandler.text.Split('\n');
                ParseSettingData(lines);
                Debug.Log("설정파일 적용 완료");
            }
            else
            {
                Debug.LogWarning("설정 파일 로드 실패. 기본값을 사용합니다: " + www.error);
            }
       
        }

        /// <summary>
        /// setting.txt 파싱 (공백 허용, '#'이 포함된 줄은 무시)
        /// </summary>
        void ParseSettingData(string[] lines)
        {
            {
                foreach (var line in lines)
                {
                    // Any line that contains '#' is skipped as a whole, including a message that
                    // uses '#' after the '='.
                    if (line.Contains("#") == true)
                        continue;

                    if (!string.IsNullOrEmpty(line))
                    {
                        // 0. stage_result_카테고리명=메시지
                        // 1. 설정 데이터 행 파싱
                        string[] dataInfos = line.Split(new char[] { '|', '=' });

                        // 2. 규칙에 따른 공백 제거 실시
                        for (int i = 0; i < dataInfos.Length; i++)
                        {
                            // Keys are lowercased, so key matching ignores case. The message is
                            // not taken from these parts, so it keeps its original case.
                            dataInfos[i] = dataInfos[i].Trim().ToLower();
                        }

                        if (dataInfos.Length >= 2)
                        {
                            if (dataInfos[0].Equals("cylinder_count"))
                            {
                                // int.Parse throws on a non-numeric value such as "five", and
                                // nothing here catches it.
                                cylinderCount = int.Parse(dataInfos[1]);
                            }
                            else if (dataInfos[0].StartsWith("stage_result_"))
                            {
                                string categoryKey = dataInfos[0];
                                // The message is taken from the raw line after the first '=', so
                                // any '|' and the letter case inside it are kept. With no '=',
                                // IndexOf gives -1 and the whole line becomes the message.
                                string message = line.Substring(line.IndexOf('=') + 1).Trim();
                                // The remainder after the prefix is parsed ignoring case, so
                                // stage_result_xyz needs an ItemType member named xyz in any
                                // letter case; names that match no member are dropped.
                                if (System.Enum.TryParse(categoryKey.Replace("stage_result_", ""), true, out ItemType parsed))
                                {
                                    stageResultMessages[parsed] = message;
                                }
                            }
                        }
                    }
                }
            }

            Debug.Log("설정파일 적용 완료");

        }

        /// <summary>스테이지 결과 메시지 (setting.txt의 stage_result_카테고리명=메시지 형식)</summary>
        public string GetStageResultMessage(ItemType targetItemType)
        {
            if (stageResultMessages != null && stageResultMessages.TryGetValue(targetItemType, out string message))
            {
                return message;
            }
            // Fallback used when setting.txt gave no message for this type; it is built from the
            // enum member's name.
            return $"{targetItemType}를 완성했어요!";
        }
    }
}
