/*
 * Moves one screen among the intro, play and game-over panels. SetState hides all four panels, the
 * manual included, and shows only the one for the new state, starting play or showing the score
 * board as it enters. It also plays the button click through one AudioSource, and it shows or
 * hides the manual without pausing play.
 */
using UnityEngine;

namespace SongpyeonMaking
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        public enum GameState { Intro, Play, Result };
        public enum SoundType { Button };

        public GameObject introPanel;
        public GameObject manualPanel;
        public GamePlay gamePlay;
        public GameOver gameOver;

        public AudioSource audioSource;
        public AudioClip buttonSound;

        public GameState currentState = GameState.Intro;

        private void Awake()
        {
            if (instance == null) instance = this;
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
                    // PlayOneShot lets quick repeated clicks overlap instead of cutting off the
                    // previous sound. A SoundType with no case here plays nothing.
                    audioSource.PlayOneShot(buttonSound);
                    break;
            }
        }

        /// <summary>
        /// Only toggles the panel: play keeps running underneath, and the next SetState hides the
        /// manual again.
        /// </summary>
        public void ShowManual() { manualPanel.SetActive(true); }
        public void HideManual() { manualPanel.SetActive(false); }
    }
}
