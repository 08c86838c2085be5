/*
 * Drives the game between the intro, play and result panels. SetState first hides all four panels,
 * manual included, then shows the one for the new state and starts it: gamePlay.StartGame for
 * play, or gameOver.ShowScoreBoard for the result. The button handlers only pick a state. The
 * manual alone is toggled on top of whatever is showing, and any state change closes it.
 */
using UnityEngine;
using BongseonhwaGame;

namespace Bongseonhwa
{
    public class BongseonhwaGameManager : MonoBehaviour
    {
        public static BongseonhwaGameManager instance;

        public enum GameState { Intro, Play, Result };

        public GameObject introPanel;
        public GameObject manualPanel;
        public GamePlay gamePlay;
        public GameOver gameOver;

        public GameState currentState = GameState.Intro;

        private void Awake()
        {
            // Only the first manager to wake becomes instance; a later one leaves it pointing at
            // the first.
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
                    // The panel is activated before StartGame, so the step it opens lies under an
                    // active parent.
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

        public void ShowManual() { manualPanel.SetActive(true); }
        public void HideManual() { manualPanel.SetActive(false); }
    }
}
