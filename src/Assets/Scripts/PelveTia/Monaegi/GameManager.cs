/*
 * Runs the Monaegi game as three screens (intro, play, result), with a manual overlay and a
 * per-stage result popup on top. SetState is the single switch point: it hides every screen, then
 * shows and initializes only the requested one. UI buttons call the public handlers. The play
 * panel's OnGameEnd event, subscribed in Start and removed in OnDestroy, moves the game to the
 * result screen on its own. The result screen reads its clear flag and score from the play panel
 * at the moment it is shown.
 */
using UnityEngine;

namespace PelveTia.Monaegi
{
    /// <summary>
    /// 모내기(Monaegi) 게임 전체 흐름을 관리하는 매니저.
    ///
    /// 패널 구성:
    /// - Intro: 게임 소개 및 시작 안내 화면
    /// - Play: 모내기 카드 순서를 기억해서 맞추는 진행 화면
    /// - Result: 성공/실패, 점수 표시
    ///
    /// 현재 화면 전환은 각 패널을 직접 켜고 끄는 단순 방식이다.
    /// GamePlay.cs에서 Play가 끝나면 Result로 넘어가도록 연결한다.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so if more than one GameManager wakes, the last one overwrites the
        /// earlier.
        /// </summary>
        public static GameManager Instance { get; private set; }

        public enum GameState { Intro, Play, Result }

        [Header("패널")]
        public GameObject introPanel;
        public GamePlay playPanel;
        public ResultManager resultPanel;
        public StageResultManager stageResultPanel;
        public GameObject manualPanel;

        private GameState _state;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Both overlays start hidden. SetState never touches the manual panel, so only
            // OnManualButton and CloseManual change it.
            if (manualPanel != null) manualPanel.SetActive(false);
            if (stageResultPanel != null) stageResultPanel.Hide();

            if (playPanel != null)
                playPanel.OnGameEnd += GoToResult;

            SetState(GameState.Intro);
        }

        private void OnDestroy()
        {
            // Mirrors the subscription in Start so the play panel stops calling GoToResult on this
            // destroyed manager.
            if (playPanel != null)
                playPanel.OnGameEnd -= GoToResult;
        }

        private void GoToResult()
        {
            SetState(GameState.Result);
        }

        public void SetState(GameState newState)
        {
            _state = newState;

            // Hiding every panel first leaves at most one screen visible after the switch,
            // whatever the previous state was.
            if (introPanel != null) introPanel.SetActive(false);
            if (playPanel != null) playPanel.gameObject.SetActive(false);
            if (resultPanel != null) resultPanel.gameObject.SetActive(false);
            if (stageResultPanel != null) stageResultPanel.Hide();

            switch (newState)
            {
                case GameState.Intro:
                    if (introPanel != null) introPanel.SetActive(true);
                    break;
                case GameState.Play:
                    if (playPanel != null)
                    {
                        // The panel is activated before StartGame so the game starts on an active
                        // object.
                        playPanel.gameObject.SetActive(true);
                        playPanel.StartGame();
                    }
                    break;
                case GameState.Result:
                    if (resultPanel != null)
                    {
                        resultPanel.gameObject.SetActive(true);
                        // Without a play panel, the result shows as not cleared with a score of 0.
                        resultPanel.SetData(
                            playPanel != null && playPanel.GetIsAllRoundsCleared(),
                            playPanel != null ? playPanel.GetScore() : 0);
                    }
                    break;
            }
        }

        public void OnManualButton()
        {
            if (manualPanel != null)
                manualPanel.SetActive(true);
        }

        public void CloseManual()
        {
            if (manualPanel != null)
                manualPanel.SetActive(false);
        }
        
        public void OnStartButton()
        {
            SetState(GameState.Play);
        }

        public void OnResetButton()
        {
            // The play panel's pending stage-result wait is cancelled and the stage popup hidden
            // before the intro screen is restored.
            if (playPanel != null)
                playPanel.CancelStageResultWait();
            if (stageResultPanel != null)
                stageResultPanel.Hide();
            SetState(GameState.Intro);
        }

        public void ShowStageResult(int stageNumber, bool stageCleared)
        {
            if (stageResultPanel != null)
                stageResultPanel.Show(stageNumber, stageCleared);
        }

        public void HideStageResult()
        {
            if (stageResultPanel != null)
                stageResultPanel.Hide();
        }

        public void OnResultButton()
        {
            SetState(GameState.Result);
        }
    }
}
