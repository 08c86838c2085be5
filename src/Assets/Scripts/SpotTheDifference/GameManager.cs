/*
 * Singleton controller for the spot-the-difference game, switching between intro, play and result
 * panels. Awake registers the first instance and reads stage_duration from a Resources text file;
 * GamePlay reads that value when a game starts. SetState hides every panel, including the manual,
 * and then shows only the panel for the new state. Entering Play always calls StartGame, and
 * entering Result always calls ShowResult.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SpotTheDifference
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;
        public GameObject introPanel;
        public GameObject manualPanel;
        public enum GameState
        {
            Intro,
            Play,
            Result
        }
        public GameState currentState;
        public GamePlay gamePlay;
        public GameOver gameOver;
        public int stage_duration;
        void Awake()
        {
            // A later instance does not replace the first, but it still loads settings into its
            // own field.
            if (instance == null)
            {
                instance = this;
            }
            LoadSetting();
        }
        void Start()
        {
            SetState(GameState.Intro);
        }
        public void SetState(GameState newState)
        {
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
        /// <summary>
        /// Restarting returns to the intro rather than straight into play.
        /// </summary>
        public void OnReStartButton()
        {
            SetState(GameState.Intro);
        }
        /// <summary>
        /// Unlike SetState, opening the manual leaves the current panel visible underneath.
        /// </summary>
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
            TextAsset textAsset = Resources.Load<TextAsset>("SpotTheDifference/setting");
            Debug.Log("textAsset : " + (textAsset != null ? textAsset.text : "null"));
            if (textAsset != null)
            {
                // Each line is a key and value separated by '=' or '|'. Lines containing '#' and
                // empty lines are skipped.
                string[] lines = textAsset.text.Split('\n');
                foreach (string line in lines)
                {
                    if (!line.Contains("#") && !string.IsNullOrEmpty(line))
                    {
                        string[] words = line.Split(new char[] { '|', '=' });
                        for (int i = 0; i < words.Length; i++)
                        {
                            // Keys are trimmed and lowercased, so "Stage_Duration = 90" splits
                            // into "stage_duration" and "90" and sets stage_duration to 90.
                            words[i] = words[i].Trim().ToLower();
                            Debug.Log(words[i]);
                            if (words[0].Equals("stage_duration")) stage_duration = int.Parse(words[1]);
                        }
                    }
                }
            }
        }
    }
}
