/*
 * Top-level state switch for the RedBean game: SetState hides the intro, manual, play and result
 * objects, then shows the one for the new state, starting play or filling the score board. Awake
 * loads cook_shake_count from a key=value file in StreamingAssets, so the value is in place before
 * any Start in the scene runs. The button handlers only call SetState, toggle the manual or play
 * the button sound.
 */
using UnityEngine;
using RedBeanGame;

namespace RedBean
{
    public class RedBeanGameManager : MonoBehaviour
    {
        private const string SettingRelativePath = "RedBean/setting.txt";

        public static RedBeanGameManager instance;

        public enum GameState { Intro, Play, Result };
        public enum SoundType { Button };

        public GameObject introPanel;
        public GameObject manualPanel;
        public RedBean.GamePlay gamePlay;
        public GameOver gameOver;

        public AudioSource audioSource;
        public AudioClip buttonSound;

        /// <summary>
        /// Filled in LoadSetting during Awake; it is 30 unless the setting file gives a positive
        /// value.
        /// </summary>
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
            introPanel.SetActive(false);
            // The manual is closed by every state change.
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

        public void PlaySound(SoundType type)
        {
            switch (type)
            {
                case SoundType.Button:
                    audioSource.PlayOneShot(buttonSound);
                    break;
            }
        }

        public void ShowManual() { manualPanel.SetActive(true); }
        public void HideManual() { manualPanel.SetActive(false); }

        void LoadSetting()
        {
            this.cook_shake_count = 30;

            string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, SettingRelativePath);
            // On platforms where streamingAssetsPath is a URL, such as WebGL, File.Exists finds
            // nothing and the default stays.
            if (System.IO.File.Exists(filePath))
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

        void ParseSettingData(string[] lines)
        {
            foreach (var line in lines)
            {
                // A '#' anywhere drops the whole line, so "cook_shake_count=40 # note" is ignored.
                if (!line.Contains("#") && !string.IsNullOrWhiteSpace(line))
                {
                    // "cook_shake_count = 40" splits into the key and " 40"; parts after the
                    // second are ignored, and when the key appears twice the later line wins.
                    string[] keyPair = line.Split(new[] { '|', '=' });
                    if (keyPair.Length >= 2)
                    {
                        string name = keyPair[0].Trim().ToLower();
                        string value = keyPair[1].Trim().ToLower();
                        if (name.Equals("cook_shake_count"))
                        {
                            // A value that is not an integer, such as "forty", makes int.Parse
                            // throw a FormatException out of Awake.
                            this.cook_shake_count = int.Parse(value);
                        }
                    }
                }
            }

            // 파싱 후 유효성 검사
            if (this.cook_shake_count <= 0) this.cook_shake_count = 30;
        }
    }
}
