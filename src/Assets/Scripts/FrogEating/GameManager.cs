/*
 * Switches the game between intro, play and result panels, and loads gameplay settings from a text
 * file under StreamingAssets. Awake publishes the instance in a static field, which GamePlay uses
 * to change state and reach the manual panel. Start loads the settings and then shows the intro.
 * Later, UI buttons drive transitions through setState: entering Play starts a round, and entering
 * Result hands the round's elapsed time and eat count to the result panel. Parsed values go to
 * GamePlay.SetSetting, which keeps its own value for any that is not positive.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.Globalization;

namespace FrogEating
{
    public class GameManager : MonoBehaviour
    {
        public enum GameState { Intro, Play, Result }

        public static FrogEating.GameManager instance;
        
        public GameObject introPanel;
        public GamePlay playPanel;
        public ResultManager resultPanel;
        public GameObject manualPanel;

        private GameState state;

        void Awake()
        {
            instance = this;            
        }

        void Start()
        {                        
            LoadSetting();
            manualPanel.gameObject.SetActive(false);
            setState(GameState.Intro);
        }

        /// <summary>
        /// All three panels are hidden first, so exactly one of them ends up active; the manual
        /// panel is left as it is.
        /// </summary>
        public void setState(GameState _state)
        {
            state = _state;

            introPanel.SetActive(false);
            playPanel.gameObject.SetActive(false);
            resultPanel.gameObject.SetActive(false);

            switch (_state)
            {
                case GameState.Intro:
                    introPanel.SetActive(true);
                    break;
                case GameState.Play:
                    // The panel is activated before StartGame because StartGame starts coroutines,
                    // and Unity only runs coroutines on an active object.
                    playPanel.gameObject.SetActive(true);
                    playPanel.StartGame();                    
                    break;
                case GameState.Result:
                    resultPanel.gameObject.SetActive(true);
                    // GamePlay is already hidden here, but its counters keep the finished round's
                    // values until the next StartGame resets them.
                    resultPanel.SetData(playPanel.GetElapsedTime(), playPanel.GetCount());
                    break;
            }
        }

        public void OnManualButton()
        {
            // During a round the request goes through GamePlay, which shows the same panel and
            // also freezes Time.timeScale.
            if (state == GameState.Play && playPanel != null)
            {
                playPanel.OnShowManual();
                return;
            }

            if (manualPanel != null) {
                manualPanel.gameObject.SetActive(true);
            }
        }
        
        public void OnCloseManualButton()
        {
            if (manualPanel != null)
            {
                manualPanel.gameObject.SetActive(false);
            }

            if (playPanel != null)
            {
                // OnHideManual restores the time scale only if GamePlay froze it, so this call
                // changes nothing outside a round.
                playPanel.OnHideManual();
            }
        }

        public void OnStartButton()
        {
            setState(GameState.Play);
        }
        
        public void OnResetButton()
        {
            setState(GameState.Intro);
        }
        
        public void OnResultButton()
        {
            setState(GameState.Result);
        }

        private void LoadSetting()
        {
            string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, "FrogEating/setting.txt");

            // On WebGL the file is fetched with a web request and applied asynchronously, after
            // Start has already shown the intro. Other platforms read the file synchronously here.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                StartCoroutine(LoadSettingWebGL(filePath));
            }
            else if (System.IO.File.Exists(filePath))
            {
                string[] lines = System.IO.File.ReadAllLines(filePath);
                ParseSettingData(lines);
            }
            else
            {
                Debug.LogError("설정 파일을 찾을 수 없습니다: " + filePath);
            }
        }
    
        IEnumerator LoadSettingWebGL(string filePath)
        {
            using UnityWebRequest www = UnityWebRequest.Get(filePath);
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                // Splitting on the newline alone leaves a carriage return at the end of each CRLF
                // line. The per-field Trim in ParseSettingData removes it.
                string[] lines = www.downloadHandler.text.Split('\n');
                ParseSettingData(lines);
                Debug.Log("설정파일 적용 완료");
            }
            else
            {
                Debug.LogError("설정 파일 로드 실패: " + www.error);
            }
        }

        void ParseSettingData(string[] lines)
        {            
            // A zero here means the key was absent, and SetSetting then keeps GamePlay's own
            // value. The spawn intervals instead fall back to these defaults, which SetSetting
            // applies because they are positive.
            float fallSpeed = 0f;
            float maxPlayTime = 0f;
            float characterSpeed = 0f;
            float characterSize = 0f;
            float greenFrogEggSpawnInterval = 1f;
            float goldenFrogEggSpawnInterval = 15f;
            float greenFrogSpawnInterval = 7f;
            float redFrogSpawnInterval = 10f;
            float tadpoleSpawnInterval = 5f;

            foreach (string line in lines)
            {
                // Only lines whose first character is '#' are skipped. A comment with leading
                // spaces still goes through the key match, and unknown keys are simply ignored.
                if (string.IsNullOrEmpty(line) || line.StartsWith("#")) continue;

                // Either '|' or '=' separates key and value, and both are lower-cased, so
                // "Fall_Speed = 35" and "fall_speed|35" both give fallSpeed 35. A known key with
                // no separator has no data[1], and a non-numeric value makes float.Parse throw.
                // Either case stops the parse before SetSetting runs.
                string[] data = line.Split(new char[] { '|', '=' });
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = data[i].Trim().ToLower();
                }

                if (data[0].Equals("fall_speed"))
                {
                    fallSpeed = float.Parse(data[1], CultureInfo.InvariantCulture);
                }
                else if (data[0].Equals("max_play_time"))
                {
                    maxPlayTime = float.Parse(data[1], CultureInfo.InvariantCulture);
                }
                else if (data[0].Equals("character_speed"))
                {
                    characterSpeed = float.Parse(data[1], CultureInfo.InvariantCulture);
                }
                else if (data[0].Equals("character_size"))
                {
                    characterSize = float.Parse(data[1], CultureInfo.InvariantCulture);
                }
                else if (data[0].Equals("green_egg_spawn_interval"))
                {
                    greenFrogEggSpawnInterval = float.Parse(data[1], CultureInfo.InvariantCulture);
                }
                else if (data[0].Equals("golden_egg_spawn_interval"))
                {
                    goldenFrogEggSpawnInterval = float.Parse(data[1], CultureInfo.InvariantCulture);
                }
                else if (data[0].Equals("green_frog_spawn_interval"))
                {
                    greenFrogSpawnInterval = float.Parse(data[1], CultureInfo.InvariantCulture);
                }
                else if (data[0].Equals("red_frog_spawn_interval"))
                {
                    redFrogSpawnInterval = float.Parse(data[1], CultureInfo.InvariantCulture);
                }
                else if (data[0].Equals("tadpole_spawn_interval"))
                {
                    tadpoleSpawnInterval = float.Parse(data[1], CultureInfo.InvariantCulture);
                }
            }
            
            playPanel.SetSetting(fallSpeed, maxPlayTime, characterSpeed, characterSize,
                greenFrogEggSpawnInterval, goldenFrogEggSpawnInterval, greenFrogSpawnInterval,
                redFrogSpawnInterval, tadpoleSpawnInterval);

            Debug.Log("설정파일 적용 완료");
        }
    }
}
