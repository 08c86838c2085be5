/*
 * Moves the bingo game through the intro, play and result screens. Start hides the manual popup,
 * subscribes to the play panel's OnGameEnd and enters Intro, and OnDestroy unsubscribes. Every
 * screen change goes through SetState, which first hides the intro and result panels and then
 * shows the panel for the new state. The start, reset and result buttons all end in SetState,
 * while the manual buttons only toggle the popup.
 */
using UnityEngine;

namespace PelveTia.TalnoriBingo
{
    /// <summary>
    /// 탈놀이 빙고 게임 전체 진행을 총괄하는 매니저.
    /// 인트로 → 진행 → 결과.
    /// </summary>
    public class BingoGameManager : MonoBehaviour
    {
        public enum GameState
        {
            Intro,
            Play,
            Result
        }

        /// <summary>
        /// Assigned in Awake, so it points to the most recently awakened manager.
        /// </summary>
        public static BingoGameManager Instance { get; private set; }

        [Header("패널")]
        public GameObject introPanel;
        public BingoGamePlay playPanel;
        public BingoResultManager resultPanel;

        public GameObject manualPanel;

        private GameState _state;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            if (manualPanel != null)
                manualPanel.SetActive(false);

            // When the play panel raises OnGameEnd with a cleared stage count, the game moves to
            // Result with that count.
            if (playPanel != null)
                playPanel.OnGameEnd += GoToResultWithClearedStageCount;

            SetState(GameState.Intro);
        }

        private void OnDestroy()
        {
            if (playPanel != null)
                playPanel.OnGameEnd -= GoToResultWithClearedStageCount;
        }

        private void GoToResultWithClearedStageCount(int clearedStageCount)
        {
            SetState(GameState.Result, clearedStageCount);
        }

        public void SetState(GameState newState, int? clearedStageCount = null)
        {
            _state = newState;

            if (introPanel != null) introPanel.SetActive(false);
            // The play panel stays active in both Play and Result and is hidden only in Intro.
            // This keeps its Last* values available to the result screen.
            if (playPanel != null) playPanel.gameObject.SetActive(newState == GameState.Play || newState == GameState.Result);
            if (resultPanel != null) resultPanel.gameObject.SetActive(false);

            switch (newState)
            {
                case GameState.Intro:
                    if (introPanel != null) introPanel.SetActive(true);
                    break;
                case GameState.Play:
                    if (playPanel != null)
                    {
                        playPanel.gameObject.SetActive(true);
                        // StartGame runs on every entry into Play, after the panel is activated.
                        playPanel.StartGame();
                    }
                    break;
                case GameState.Result:
                    if (resultPanel != null)
                    {
                        resultPanel.gameObject.SetActive(true);
                        // An explicit count takes priority. With none, the play panel's
                        // LastClearedStageCount is used, or 0 if no play panel is assigned. The
                        // line count and the success flag always come from the play panel.
                        int count = clearedStageCount ?? (playPanel != null ? playPanel.LastClearedStageCount : 0);
                        int lineCount = playPanel != null ? playPanel.LastBingoLineCount : 0;
                        bool success = playPanel != null && playPanel.LastGameSuccess;
                        resultPanel.SetData(count, lineCount, success);
                    }
                    break;
            }
        }

        /// <summary>인트로 조작법 버튼: 조작법 팝업만 표시.</summary>
        public void OnManualButton()
        {
            if (manualPanel != null)
                manualPanel.SetActive(true);
        }

        /// <summary>조작법 팝업 닫기.</summary>
        public void CloseManual()
        {
            if (manualPanel != null)
                manualPanel.SetActive(false);
        }

        /// <summary>인트로에서 게임 시작 버튼 클릭 시 호출</summary>
        public void OnStartButton()
        {
            SetState(GameState.Play);
        }

        /// <summary>처음으로: 인트로화면으로 돌아감</summary>
        public void OnResetButton()
        {
            SetState(GameState.Intro);
        }

        /// <summary>결과화면으로 이동</summary>
        public void OnResultButton()
        {
            // Passes the last cleared count explicitly. This is the same value SetState would fall
            // back to if no count were given.
            int count = playPanel != null ? playPanel.LastClearedStageCount : 0;
            SetState(GameState.Result, count);
        }
    }
}
