/*
 * Switches the mini-game between its intro, play and result panels, and feeds a text settings file
 * into the play panel. Awake publishes the component through the static `instance`, so other
 * scripts can call `setState` on it. Start parses `Resources/SongpyeonEating/setting` and passes
 * the values to `GamePlay.SetSetting`, then opens the intro. `setState` hides all three panels and
 * shows only the one asked for. Entering Play starts a round, and entering Result copies the score
 * and eaten count out of the play panel.
 */
using UnityEngine;
using System.Globalization;

namespace SongpyeonEating
{
    public class GameManager : MonoBehaviour
    {
        public enum GameState
        {
            Intro, Play, Result
        }
        /// <summary>
        /// Assigned in Awake, so it is ready before any Start runs. If more than one GameManager
        /// exists, the last one to wake overwrites it.
        /// </summary>
        public static GameManager instance;

        public GameObject introPanel;

        public GamePlay playPanel;
        public ResultManager resultPanel;

        public GameObject manualPanel;
        GameState state;
        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            // Settings must reach GamePlay before the first `StartGame`, which only runs later
            // through `setState(GameState.Play)`.
            LoadSetting();

            manualPanel.gameObject.SetActive(false);   // 수동매뉴얼 숨기기


            setState(GameState.Intro);
        }

        public void setState(GameState _state)
        {
            state = _state;
            // Everything is hidden first, so after the switch exactly one of the three panels is
            // active. The manual panel is not touched here.
            introPanel.SetActive(false);
            playPanel.gameObject.SetActive(false);
            resultPanel.gameObject.SetActive(false);

            switch (_state)
            {
                case GameState.Intro:
                    introPanel.SetActive(true);
                    break;
                case GameState.Play:
                    playPanel.gameObject.SetActive(true);
                    // The panel is activated before `StartGame` because Unity cannot start
                    // coroutines on an inactive GameObject, and both the countdown and the spawner
                    // are coroutines.
                    playPanel.StartGame();
                    break;
                case GameState.Result:
                    resultPanel.gameObject.SetActive(true);
                    // The play panel is already hidden at this point, but its score and count
                    // fields keep the last round's values, so they can still be read.
                    resultPanel.SetData(playPanel.GetScore(), playPanel.GetCount());
                    break;
            }
        }

        public void OnManualButton()
        {
            // 수동 매뉴얼 오브젝트 표시
            manualPanel.gameObject.SetActive(true);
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
            TextAsset settingFile = Resources.Load<TextAsset>("SongpyeonEating/setting");   // 확장자 tex 를 제외해야함!
            if (settingFile != null)
            {
                // Zero means "not given". `SetSetting` ignores any value that is not above zero,
                // so missing keys keep GamePlay's inspector values.
                float spawnInterval = 0;
                float fallSpeed = 0;
                float maxPlayTime = 0;
                float characterSpeed = 0;
                float characterSize = 0;
                // On CRLF files each line keeps a trailing '\r'. The Trim below removes it, and a
                // line holding only "\r" trims to an empty key that matches nothing.
                string[] lines = settingFile.text.Split('\n');
                foreach (string line in lines)
                {
                    if (string.IsNullOrEmpty(line) || line.StartsWith("#"))
                    {
                        continue;
                    }
                    // Both '|' and '=' act as separators, and keys are matched case-insensitively
                    // after ToLower. For example, "Fall_Speed = 35" becomes ["fall_speed", "35"].
                    // Only parts[1] is read, and a key listed twice keeps its last value.
                    string[] parts = line.Split('|', '=');
                    for (int j = 0; j < parts.Length; j++)
                    {
                        parts[j] = parts[j].Trim().ToLower();
                    }
                    if (parts[0].Equals("spawn_interval"))
                    {
                        // InvariantCulture makes "1.5" parse the same way on devices whose locale
                        // uses a decimal comma.
                        spawnInterval = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                    else if (parts[0].Equals("fall_speed"))
                    {
                        fallSpeed = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                    else if (parts[0].Equals("max_play_time"))
                    {
                        maxPlayTime = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                    else if (parts[0].Equals("character_speed"))
                    {
                        characterSpeed = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                    else if (parts[0].Equals("character_size"))
                    {
                        characterSize = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                }
                playPanel.SetSetting(spawnInterval, fallSpeed, maxPlayTime, characterSpeed, characterSize);

                Debug.Log("설정파일 적용 완료");
            }
            else
            {
                Debug.LogError("설정 파일을 찾을 수 없습니다: Resources/SongpyeonEating/setting");
            }
        }
    }
}
