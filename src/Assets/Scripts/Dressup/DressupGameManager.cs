/*
 * Switches the dress-up game between the intro, play and result panels and keeps the season the
 * player picked. Entering play clears the season flag before gamePlay.BeginPlaySession runs.
 * SelectSeason sets the flag again and updates the play panel's icon. The manual opens over any
 * state and pauses or resumes gamePlay, and a state change hides the manual.
 */
using UnityEngine;

namespace Dressup
{
    /// <summary>인트로 → 계절 선택·옷 입히기 → 결과 흐름과 선택한 계절, 매뉴얼을 관리합니다.</summary>
    public class DressupGameManager : MonoBehaviour
    {
        public static DressupGameManager instance;

        public enum GameState { Intro, Play, Result };

        public GameObject introPanel;
        public GameObject manualPanel;
        public DressupGamePlay gamePlay;
        public DressupGameOver gameOver;

        public GameState currentState = GameState.Intro;

        public bool HasSelectedSeason { get; private set; }
        /// <summary>
        /// After play restarts, this still holds the last pick, so read it only while
        /// HasSelectedSeason is true.
        /// </summary>
        public DressupSeason SelectedSeason { get; private set; }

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
                    // The flag is cleared before the session starts, so the previous round's
                    // choice does not count.
                    HasSelectedSeason = false;
                    gamePlay.gameObject.SetActive(true);
                    gamePlay.BeginPlaySession();
                    break;
                case GameState.Result:
                    gameOver.gameObject.SetActive(true);
                    gameOver.ShowScoreBoard();
                    break;
                default:
                    break;
            }
        }

        public void SelectSeason(DressupSeason season)
        {
            SelectedSeason = season;
            HasSelectedSeason = true;
            // The play panel's icon follows the stored season at once.
            gamePlay.ApplySelectedSeasonIcon(season);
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
            // The pause is sent to gamePlay whatever the current state is.
            gamePlay.SetManualPaused(true);
        }

        public void HideManual()
        {
            manualPanel.SetActive(false);
            gamePlay.SetManualPaused(false);
        }
    }
}
