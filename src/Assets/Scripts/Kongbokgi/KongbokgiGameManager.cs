/*
 * Moves one screen among the intro, play and game-over panels. SetState hides all four panels, the
 * manual included, and shows only the one for the new state, starting play or showing the score
 * board as it enters. OnClickGameOver has no state check, so it opens the result from any state.
 * ShowManual and HideManual pause and resume play around the manual.
 */
using UnityEngine;

namespace Kongbokgi
{
    public class KongbokgiGameManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake to run; later managers leave it unchanged.
        /// </summary>
        public static KongbokgiGameManager instance;

        public enum GameState { Intro, Play, Result };

        public GameObject introPanel;
        public GameObject manualPanel;
        public GamePlay gamePlay;
        public KongbokgiGame.GameOver gameOver;

        [Tooltip("게임 제한 시간(초). 남은 시간 03:00")]
        public float gameDuration = 180f;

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
                    // Clears any pause left by a manual opened earlier, since SetState hides the
                    // manual without calling HideManual.
                    gamePlay.SetManualPaused(false);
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

        public void ShowManual()
        {
            manualPanel.SetActive(true);
            gamePlay.SetManualPaused(true);
        }

        public void HideManual()
        {
            manualPanel.SetActive(false);
            gamePlay.SetManualPaused(false);
        }
    }
}
