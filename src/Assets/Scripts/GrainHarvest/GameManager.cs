/*
 * Moves the grain-harvest game between the intro, play and result panels, skipping any panel left
 * unassigned. Entering the result keeps the play panel active underneath and fills the result
 * panel from playPanel. In two-player mode it passes round wins and losses; otherwise it passes
 * the threshed count and elapsed time. The manual sits outside SetState: it is hidden at start,
 * opened by OnManualButton and closed by CloseManual, which also resumes play.
 */
using UnityEngine;

namespace GrainHarvest
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        public GameObject introPanel;
        public GamePlay playPanel;
        public ResultManager resultPanel;
        public GameObject manualPanel; // 매뉴얼 패널

        public enum GameState
        {
            Intro,
            Play,
            Result
        }
        private GameState state;

        private void Awake()
        {
            // This is assigned on every Awake, so instance refers to the last manager to wake.
            instance = this;
        }

        private void Start()
        {
            // 매뉴얼 패널 초기 상태 설정
            if (manualPanel != null)
            {
                // SetState never touches the manual, so it has to be hidden here.
                manualPanel.gameObject.SetActive(false); // 매뉴얼이 켜지지 않도록
            }

            SetState(GameState.Intro);
        }

        public void SetState(GameState _state)
        {
            // The state is stored first; every panel is then hidden before the chosen one is
            // shown.
            state = _state;

            if (introPanel != null) introPanel.SetActive(false);

            if (playPanel != null) playPanel.gameObject.SetActive(false);

            if (resultPanel != null) resultPanel.gameObject.SetActive(false);

            switch (_state)
            {
                case GameState.Intro:
                    if (introPanel != null) introPanel.SetActive(true);
                    break;
                case GameState.Play:
                    if (playPanel != null)
                    {
                        playPanel.gameObject.SetActive(true);
                        playPanel.StartGame();
                    }
                    break;
                case GameState.Result:
                    // The play panel is reactivated without StartGame, so the finished round's
                    // values are still there when they are read just below.
                    if (playPanel != null) playPanel.gameObject.SetActive(true);
                    if (resultPanel != null)
                    {
                        resultPanel.gameObject.SetActive(true);
                        if (playPanel.gameMode == GameMode.TwoPlayer)
                            resultPanel.SetTwoPlayerData(playPanel.GetP1RoundWins(), playPanel.GetP1RoundLosses(), playPanel.GetP2RoundWins(), playPanel.GetP2RoundLosses());
                        else
                            resultPanel.SetData(playPanel.GetThreshedCount(), playPanel.GetElapsedTime());
                    }
                    break;
            }
        }

        // 매뉴얼 버튼을 눌렀을 때 호출되는 함수 (플레이 중 일시 정지는 GamePlay.OnShowManual이 겁니다)
        public void OnManualButton()
        {
            if (manualPanel != null)
            {
                manualPanel.gameObject.SetActive(true); // 매뉴얼 패널 열기
            }
        }

        // 매뉴얼 닫기
        public void CloseManual()
        {
            if (manualPanel != null)
            {
                manualPanel.gameObject.SetActive(false); // 매뉴얼 패널 닫기
            }

            if (playPanel != null)
            {
                // Play is resumed on every close, including when the manual was opened from the
                // intro.
                playPanel.SetManualPaused(false); // 게임 재개
            }
        }

        public void OnStartButton()
        {
            SetState(GameState.Play);
        }

        public void OnResetButton()
        {
            SetState(GameState.Intro);
        }

        public void OnResultButton()
        {
            SetState(GameState.Result);
        }
    }
}
