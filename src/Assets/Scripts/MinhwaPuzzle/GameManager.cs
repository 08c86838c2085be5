/*
 * Switches MinhwaPuzzle between stage select, play and result through SetState, which hides all
 * three panels before showing those of the new state. A stage reaches the play panel through
 * ApplyStageSelection before SetState(Play), either from the slider's current slide or as the next
 * stage from the stage select panel. The result panel is shown over the still-visible play panel
 * and filled from its time, clear flag and stars. The manual panel sits outside this switch and
 * pauses play while open.
 */
using UnityEngine;

namespace MinhwaPuzzle
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        public GameObject introPanel; // 그룹·그림 선택 화면
        public MinhwaStageSelectPanel stageSelectPanel;
        public GamePlay playPanel;
        public ResultManager resultPanel;
        public GameObject manualPanel; // 매뉴얼 패널

        public enum GameState
        {
            Intro,
            Play,
            Result
        }

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            // 매뉴얼 패널 초기 상태 설정
            if (manualPanel != null)
            {
                manualPanel.SetActive(false);
            }

            SetState(GameState.Intro);
        }

        public void SetState(GameState _state)
        {
            // Missing panels are skipped while hiding, but the panels of the chosen state must be
            // assigned.
            if (introPanel != null) introPanel.SetActive(false);
            if (playPanel != null) playPanel.gameObject.SetActive(false);
            if (resultPanel != null) resultPanel.gameObject.SetActive(false);

            switch (_state)
            {
                case GameState.Intro:
                    introPanel.SetActive(true);
                    stageSelectPanel.StartStageSelect();
                    break;
                case GameState.Play:
                    playPanel.gameObject.SetActive(true);
                    playPanel.StartGame();
                    break;
                case GameState.Result:
                    // 결과는 퍼즐판 위에 표시
                    playPanel.gameObject.SetActive(true);
                    resultPanel.gameObject.SetActive(true);
                    resultPanel.SetData(playPanel.GetElapsedTime(), playPanel.GetIsGameCleared(), playPanel.GetSelectedStageDifficultyStars());
                    break;
            }
        }

        // 시작 버튼: 슬라이더에서 보고 있는 그림으로 시작
        public void OnStartButton()
        {
            DOTweenImageSlider slider = stageSelectPanel.ImageSlider;
            // With no slider or no slides, the button does nothing.
            if (slider == null || slider.totalImages <= 0)
            {
                return;
            }

            // CurrentIndex is clamped below totalImages, which InitializeFromSlideData sets to the
            // slide count, so this index lies inside slideUIs.
            MinhwaStageSlideUI slide = slider.slideUIs[slider.CurrentIndex];
            playPanel.ApplyStageSelection(slide.StageResourceIndex, slide.DisplayName, slide.DifficultyStars);
            SetState(GameState.Play);
        }

        // 매뉴얼 버튼을 눌렀을 때 호출되는 함수
        public void OnManualButton()
        {
            manualPanel.SetActive(true);
            playPanel.SetManualPaused(true); // 게임 일시 정지
        }

        // 매뉴얼 닫기
        public void CloseManual()
        {
            manualPanel.SetActive(false);
            playPanel.SetManualPaused(false); // 게임 재개
        }

        public void OnResetButton()
        {
            SetState(GameState.Intro);
        }

        // 같은 그룹의 다음 그림, 그룹의 마지막이면 그림 선택 화면으로
        public void StartNextStage()
        {
            if (stageSelectPanel.TryGetNextStage(playPanel.currentStage, out string displayName, out int difficultyStars, out int stageResourceIndex))
            {
                playPanel.ApplyStageSelection(stageResourceIndex, displayName, difficultyStars);
                SetState(GameState.Play);
            }
            else
            {
                SetState(GameState.Intro);
            }
        }

        public void StartRetry()
        {
            // There is no ApplyStageSelection here, so the stage playPanel already holds is played
            // again.
            SetState(GameState.Play);
        }
    }
}
