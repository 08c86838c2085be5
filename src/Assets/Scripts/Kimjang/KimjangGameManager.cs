/*
 * Controls the game's top-level screen flow and loads two tuning values from a text file under the
 * streaming assets folder. Awake registers the static instance and starts the settings load, and
 * Start then shows the intro. SetState is the one switch point: it hides every panel, then shows
 * the panel for the new state and starts play or the score board on entry. Settings start at
 * defaults, are overwritten by matching key/value lines, and fall back to defaults when not
 * positive. On WebGL the load runs in a coroutine, so the defaults stay in effect until the web
 * request finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using KimjangGame;

namespace Kimjang
{
    public class KimjangGameManager : MonoBehaviour
    {
        /// <summary>
        /// Resolved against Application.streamingAssetsPath in LoadSetting, so the file must sit in
        /// that folder on every platform.
        /// </summary>
        private const string SettingRelativePath = "Kimjang/setting.txt";

        /// <summary>
        /// Only the first instance to run Awake is stored here; a later one leaves it unchanged but
        /// still loads its own settings.
        /// </summary>
        public static KimjangGameManager instance;

        public enum GameState { Intro, Play, Result };

        public GameObject introPanel;
        public GameObject manualPanel;
        public Kimjang.GamePlay gamePlay;
        public GameOver gameOver;

        /// <summary>
        /// Both values are set to 10 and 30 in LoadSetting before any file is read, so these field
        /// initializers are replaced at startup.
        /// </summary>
        public int cooking_duration = 0;
        public int cook_shake_count = 0;

        public GameState currentState = GameState.Intro;

        private void Awake()
        {
            if (instance == null) instance = this;
            LoadSetting();
        }

        void Start()
        {
            SetState(GameState.Intro);
        }

        public void SetState(GameState newState)
        {
            // Every panel is hidden first, including the manual overlay, so after any state change
            // only the new state's panel is visible.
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
                    // The object is activated before StartGame so that anything StartGame starts
                    // on it runs on an active GameObject.
                    gamePlay.StartGame();
                    break;
                case GameState.Result:
                    gameOver.gameObject.SetActive(true);
                    gameOver.ShowScoreBoard();
                    break;
                default:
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

        /// <summary>
        /// The manual is shown over the current panel without changing currentState; the next
        /// SetState call hides it again.
        /// </summary>
        public void ShowManual() { manualPanel.SetActive(true); }
        public void HideManual() { manualPanel.SetActive(false); }

        void LoadSetting()
        {
            // Defaults are set first, so a missing file, a failed request or a file without these
            // keys leaves 10 and 30.
            this.cooking_duration = 10;
            this.cook_shake_count = 30;

            string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, SettingRelativePath);
            // WebGL cannot read streaming assets from disk, so it fetches the file by web request;
            // the other platforms read it directly if it exists.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                StartCoroutine(LoadSettingWebGL(filePath));
            }
            else if (System.IO.File.Exists(filePath))
            {
                //PC에서 테스트
                string[] lines = System.IO.File.ReadAllLines(filePath);
                ParseSettingData(lines);
            }
            else
            {
                Debug.LogWarning("설정 파일을 찾을 수 없습니다. 기본값을 사용합니다: " + filePath);
            }
        }

        //https://docs.unity3d.com/kr/2021.3/Manual/webgl-networking.html 각 플랫폼 별 지원 방법이 다름.
        IEnumerator LoadSettingWebGL(string filePath)
        {
            // The using block disposes the request once the coroutine leaves it, whether or not
            // the request succeeded.
            using (UnityWebRequest www = UnityWebRequest.Get(filePath))
            {
                // WebGL에서 웹 요청을 보내고 응답이 올 때까지 대기합니다.
                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    string fileContents = www.downloadHandler.text;
                    // Splitting on '\n' alone leaves a trailing '\r' on CRLF files; the Trim calls
                    // in ParseSettingData remove it.
                    string[] lines = fileContents.Split('\n');
                    ParseSettingData(lines);
                    Debug.Log("Kimjang 설정파일 적용 완료");
                }
                else
                {
                    Debug.LogWarning("설정 파일 로드 실패. 기본값을 사용합니다: " + www.error);
                }
            }
        }

        void ParseSettingData(string[] lines)
        {
            foreach (var line in lines)
            {
                // A line with '#' anywhere is skipped whole, not only from the '#' onward, and so
                // are blank lines.
                if (!line.Contains("#") && !string.IsNullOrWhiteSpace(line))
                {
                    // Either separator works: "cooking_duration = 15" and "cooking_duration|15"
                    // both give the name "cooking_duration" and the value "15".
                    string[] keyPair = line.Split(new[] { '|', '=' });
                    if (keyPair.Length >= 2)
                    {
                        string name = keyPair[0].Trim().ToLower();
                        string value = keyPair[1].Trim().ToLower();
                        if (name.Equals("cooking_duration"))
                        {
                            // int.Parse throws on a non-numeric value; the exception leaves
                            // ParseSettingData, so later lines and the checks below are skipped.
                            this.cooking_duration = int.Parse(value);
                        }
                        if (name.Equals("cook_shake_count"))
                        {
                            this.cook_shake_count = int.Parse(value);
                        }
                    }
                }
            }

            // 파싱 후 유효성 검사
            if (this.cooking_duration <= 0) this.cooking_duration = 10;
            // A parsed 0 or negative value is replaced by the default, so "cook_shake_count=0"
            // ends up as 30.
            if (this.cook_shake_count <= 0) this.cook_shake_count = 30;
        }
    }
}
