/*
 * Runs the intro, play and result screens of this game as a shared singleton, and reads its tuning
 * values from a text resource. Awake loads the settings into public fields before Start shows the
 * intro, so the values are set before any round can begin. SetState hides every panel, then
 * enables the one for the new state; for Play it tells GamePlay to start, and for Result it tells
 * GameOver to show the result. The button handlers only route into SetState.
 */
using UnityEngine;
using System.Globalization;

namespace Neolttwigi
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;
        public enum GameState { Intro, Play, Result }

        public GameObject introPanel;
        public GameObject manualPanel;

        public GameState currentState;

        public GamePlay gamePlay;
        public GameOver gameOver;
        public float jumpInput_duration;
        public float play_duration;
        public int maxjumppower;

        void Awake()
        {
            // Only the first manager registers itself; a later one can't be reached through
            // instance but still loads the settings into its own fields.
            if (instance == null)
            {
                instance = this;
            }

            LoadSetting();
        }

        // Start is called before the first frame update
        void Start()
        {
            SetState(GameState.Intro);
        }

        public void SetState(GameState newState)
        {
            // Hiding all four first, the manual included, leaves exactly one screen visible after
            // the switch.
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
                    gamePlay.StartGame();
                    break;
                case GameState.Result:
                    gameOver.gameObject.SetActive(true);
                    gameOver.ShowResult();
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
        public void OnReStartButton()  //실패 후 다시 도전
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

        private void LoadSetting()
        {
            // Resources.Load takes the path without a file extension and returns null when nothing
            // is found; in that case the fields keep their Inspector values.
            TextAsset txt_file = Resources.Load<TextAsset>("Neolttwigi/setting");
            Debug.Log("textAsset : " + (txt_file != null ? txt_file.text : null));

            if (txt_file != null)
            {
                // Lines split only on '\n', so a CRLF file leaves a trailing '\r' on each line,
                // which the later Trim removes.
                string[] lines = txt_file.text.Split('\n');
                foreach (string line in lines)
                {
                    // A '#' anywhere in a line, not only at its start, makes the whole line be
                    // skipped.
                    if (line.Contains("#"))
                    { continue; }
                    if (!string.IsNullOrEmpty(line))
                    {
                        // Either separator works, so "play_duration = 30" splits into
                        // "play_duration " and " 30".
                        string[] parts = line.Split(new[] { '|', '=' });
                        for (var i = 0; i < parts.Length; i++)
                        {
                            parts[i] = parts[i].Trim().ToLower(); //trim: 공백 제거, toLower : 소문자로 변환 
                            if (parts[0].Equals("jumpinput_duration"))
                            {
                                // InvariantCulture makes '.' the decimal point on any device
                                // locale, while maxjumppower below is parsed with the current
                                // culture.
                                jumpInput_duration = float.Parse(parts[1], CultureInfo.InvariantCulture);
                            }
                            if (parts[0].Equals("play_duration"))
                            {
                                play_duration = float.Parse(parts[1], CultureInfo.InvariantCulture);
                            }
                            if (parts[0].Equals("maxjumppower"))
                            {
                                maxjumppower = int.Parse(parts[1]);
                            }
                        }
                    }
                }
            }
        }
    }
}
