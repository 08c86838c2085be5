/*
 * Moves one screen among the intro, play and result panels. SetState hides all four panels, the
 * manual included, and then shows only the one for the new state. Entering Play first draws
 * CurrentMission at random from the missions that are non-null and pass DefinesPlayableMission,
 * then starts the play panel. Entering Result hands the play panel's elapsed time and cleared flag
 * to the result manager. The three end signals share GoToResult, and its Play-only guard is what
 * turns a second signal into a no-op. ShowManual and HideManual pause and resume play around the
 * manual.
 */
using System.Linq;
using UnityEngine;

namespace Jangbogi
{
    /// <summary>
    /// 장보기 진행: 인트로 → 장보기(미션 무작위 선택) → 결과(말풍선 검증).
    /// 완료 버튼·시간 종료·장바구니 가득 참 중 먼저 일어난 한 번만 결과로 넘어갑니다.
    /// </summary>
    public class JangbogiGameManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake to run; a later manager leaves it pointing at the first one.
        /// </summary>
        public static JangbogiGameManager instance;

        public enum GameState { Intro, Play, Result };

        public GameObject introPanel;
        public GameObject manualPanel;
        public JangbogiGamePlay gamePlay;
        public JangbogiResultManager resultManager;

        [Tooltip("제한 시간(초). 남은 시간 03:00")]
        public float gameDuration = 180f;

        [Tooltip("미션 목록. 시작할 때마다 플레이 가능한 미션(메시지 + 재료 3종 이상) 중 하나를 무작위로 고릅니다.")]
        public JangbogiMissionConfig[] missions;

        public GameState currentState = GameState.Intro;

        public JangbogiMissionConfig CurrentMission { get; private set; }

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
            resultManager.gameObject.SetActive(false);

            currentState = newState;
            switch (currentState)
            {
                case GameState.Intro:
                    introPanel.SetActive(true);
                    break;
                case GameState.Play:
                    JangbogiMissionConfig[] playable = missions.Where(m => m != null && m.DefinesPlayableMission()).ToArray();
                    // Random.Range with ints excludes the upper bound, so with 3 playable missions
                    // the index is 0, 1 or 2. With none, CurrentMission is null and play still
                    // starts.
                    CurrentMission = playable.Length > 0 ? playable[Random.Range(0, playable.Length)] : null;
                    gamePlay.gameObject.SetActive(true);
                    gamePlay.StartGame();
                    break;
                case GameState.Result:
                    resultManager.gameObject.SetActive(true);
                    resultManager.SetData(gamePlay.GetElapsedTime(), gamePlay.IsMissionCleared());
                    break;
            }
        }

        private void GoToResult()
        {
            // Fails once Result is set, so a time-up that arrives after the finish button, for
            // example, changes nothing.
            if (currentState == GameState.Play)
                SetState(GameState.Result);
        }

        public void OnStartButton()
        {
            SetState(GameState.Play);
        }

        public void OnOpenResultButton()
        {
            GoToResult();
        }

        public void OnTimeUp()
        {
            GoToResult();
        }

        public void OnBasketFull()
        {
            GoToResult();
        }

        public void OnResetButton()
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
