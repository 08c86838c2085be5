/*
 * Shows one of three JegiKick panels at a time and loads tuning values from a text resource into
 * the play panel's character and Jegi. Awake publishes the static instance for other scripts.
 * Start loads the settings before the first setState, so the values are in place before any
 * GameStart. Entering Play starts a round. Entering Result passes the play panel's score, max
 * combo and kick count to the result panel.
 */
using UnityEngine;
using System.Globalization;

namespace JegiKick
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so other components can use it from their own Start or Update.
        /// </summary>
        public static GameManager instance;

        public GameObject introPanel;
        public GamePlay playPanel;
        public Result resultPanel;
        public GameObject manualPanel;

        private GameState state = GameState.Intro;
        public enum GameState
        {
            Intro,
            Play,
            Result
        }

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            // 설정파일 데이터 가져오기
            LoadSetting();
            manualPanel.gameObject.SetActive(false);
            setState(GameState.Intro);
        }

        /// <summary>
        /// All three panels are hidden first, so moving from any state leaves only the target panel
        /// visible. The manual panel is not touched here.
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
                    playPanel.gameObject.SetActive(true);
                    playPanel.GameStart();
                    break;
                case GameState.Result:
                    resultPanel.gameObject.SetActive(true);
                    // The argument order is score, max combo, kick count, which matches
                    // Result.SetResult.
                    resultPanel.SetResult(playPanel.GetScore(), playPanel.GetMaxCombo(), playPanel.GetKickCount());
                    break;
            }
        }

        public void OnManualButton()
        {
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

        /// <summary>
        /// 설정값 정보 불러오기
        /// </summary>
        private void LoadSetting()
        {
            // The Resources path has no extension, and the file must be imported as a TextAsset
            // under Resources/JegiKick.
            TextAsset settingFile = Resources.Load<TextAsset>("JegiKick/setting");
            if (settingFile != null)
            {
                string[] lines = settingFile.text.Split('\n');
                // A key missing from the file stays 0 and is still applied; for example, without
                // character_speed the character's moveSpeed becomes 0.
                float Min_Amplitude = 0f;
                float Max_Amplitude = 0f;
                float Move_Speed = 0f;
                float Fall_Speed = 0f;
                float Character_Speed = 0f;
                foreach (string line in lines)
                {
                    // Lines holding only whitespace pass this check, but after trimming they match
                    // no key.
                    if (string.IsNullOrEmpty(line) || line.StartsWith("#"))
                    {
                        continue;
                    }
                    // Either '|' or '=' separates key and value. For example, "Move_Speed = 0.3"
                    // becomes ["move_speed", "0.3"] after the trim and lower-case below.
                    string[] parts = line.Split('|', '=');
                    // 각 문자열의 앞뒤 공백 제거 및 다시 할당
                    for (int i = 0; i < parts.Length; i++)
                    {
                        parts[i] = parts[i].Trim().ToLower();
                    }
                    if (parts[0].Equals("min_amplitude"))
                    {
                        // Invariant culture makes "0.3" parse with a dot on any device locale. A
                        // malformed number throws FormatException, and then none of the values are
                        // applied.
                        Min_Amplitude = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    } else if(parts[0].Equals("max_amplitude"))
                    {
                        Max_Amplitude = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                    else if (parts[0].Equals("move_speed"))
                    {
                        Move_Speed = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                    else if (parts[0].Equals("fall_speed"))
                    {
                        Fall_Speed = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                    else if (parts[0].Equals("character_speed"))
                    {
                        Character_Speed = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                }
                
                // Values are pushed only after the whole file is read; the Jegi takes them in the
                // order min amplitude, max amplitude, move speed, fall speed.
                playPanel.character.moveSpeed = Character_Speed;
                playPanel.jegi.SetSetting(Min_Amplitude, Max_Amplitude, Move_Speed, Fall_Speed);
                Debug.Log("설정파일 적용 완료");
            }
            else
            {
                Debug.LogError("설정 파일을 찾을 수 없습니다: Resources/JegiKick/setting");
            }
        }
    }
}
