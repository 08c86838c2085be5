/*
 * Runs a timed key-sequence game: each round shows SlotsCount random keys that must be pressed in
 * order, and rounds are grouped into TotalStageCount stages. StartGame resets state and starts a
 * round. Update reads the arrow keys, space and a virtual joystick each frame and calls
 * OnCorrectInput or OnWrongInput, and OnSpaceButtonClick does the same for on-screen space taps. A
 * finished round or a wrong press advances the round and runs ShowRoundTransitionAndNext, which
 * starts the next round, shows a stage result through GameManager, or calls EndGame. Running out
 * of per-stage hearts or of the per-stage countdown ends a stage as failed, and
 * ContinueToNextStage resumes after a result panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace PelveTia.Monaegi
{
    /// <summary>
    /// 모내기 리듬게임 진행 로직.
    /// 게임 플레이 시 SlotsCount개 슬롯이 표시되며 SlotsCount 미션으로 라운드 진행.
    /// StartGame()으로 게임 시작.
    /// </summary>
    public class GamePlay : MonoBehaviour
    { 
        /// <summary>
        /// NPC marker. PositionNpcAtStageLastRound moves only its x so that it lines up with the
        /// indicator just past the stage's last round.
        /// </summary>
        public RectTransform npcObject;
        [Tooltip("가이드 메시지. 초기화 시 비활성, 게임 시작 시 활성, 게임 종료 시 비활성")]
        public GameObject startMessageObject;
        [Header("미션 슬롯 (가로 일렬 11개)")]
        [Tooltip("11개 KeySlotUI가 가로로 모여 있는 컨테이너. 할당 시 하위 KeySlotUI 11개를 자동으로 missionSlots에 채움")]
        public Transform keySlotsContainer;
        [Tooltip("컨테이너 미사용 시 직접 할당. keySlotsContainer가 있으면 런타임에 덮어씀")]
        public List<KeySlotUI> missionSlots;

        [Header("라운드 인디케이터")]
        [Tooltip("인디케이터 컨테이너. 자식 20개에 MonaegiRoundIndicator 부착(3단계 최대 라운드 수).")]
        public RectTransform completionIndicatorsContainer;

        [Header("상수")]
        [Tooltip("한 라운드당 키 입력 개수")]
        public const int SlotsCount = 11;
        [Tooltip("인디케이터 컨테이너 자식 수(최대 라운드 수)")]
        public const int MaxRoundCount = 30;
        [Tooltip("스테이지별 라운드 수. 1단계=10, 2단계=15, 3단계=20")]
        public static readonly int[] RoundCountsPerStage = { 10, 15, 20 };
        [Tooltip("총 스테이지 수. 모든 스테이지의 라운드를 완료하면 게임 종료")]
        public const int TotalStageCount = 3;
        /// <summary>
        /// Exclusive upper bound passed to Random.Range in GenerateRandomSequence, so it sets how
        /// many KeyType values the random casts can produce.
        /// </summary>
        public const int KeyTypeCount = 6;

        [Header("라운드 전환")]
        [Tooltip("라운드·스테이지 전환 전 대기 시간(초)")]
        public float roundCompletedDisplayDuration = 0.7f;

        [Tooltip("StartGame 시 최초 anchoredPosition.x. 그 다음 라운드부터 indicatorMovePerRound만큼씩 이동")]
        public float indicatorBasePositionX = 174f;

        [Tooltip("라운드당 이동량(anchorPosition.x). 왼쪽으로 이동하므로 음수")]
        public float indicatorMovePerRound = -173f;

        [Tooltip("라운드 전환 시 인디케이터 이동 tween 시간(초). 0이면 즉시 이동")]
        [Min(0f)]
        public float indicatorTweenDuration = 0.1f;

        [Header("스코어")]
        [Tooltip("올바른 키 입력 시 +5점, 1라운드 정상 종료 시 추가 +10점")]
        public TextMeshProUGUI scoreText;

        [Header("스테이지 제한 시간")]
        [Tooltip("모든 스테이지 공통 제한 시간(초)")]
        public float stageTimeLimitSeconds = 120f;

        [Tooltip("키 타입 매칭 성공 시 점수")]
        public int correctKeyScore = 5;
        /// <summary>
        /// With the defaults, a fully correct round scores 11 × 5 + 10 = 65.
        /// </summary>
        [Tooltip("1라운드 정상 종료 시 추가 지급 점수")]
        public int roundBonusScore = 10;

        [Tooltip("현재 스테이지 잔여 시간 표시. 예: 02:00")]
        public TextMeshProUGUI stageRemainingTimeText;

        [Header("플레이어 이동")]
        [Tooltip("올바른 입력 시 슬롯 높이만큼 위로 이동. 다음 라운드 시작 시 최초 위치로 tween")]
        public RectTransform playerRectTransform;
        [Tooltip("플레이어 최초 anchoredPosition.y")]
        public float playerInitialAnchoredY = -18f;
        [Tooltip("한 슬롯 높이. 올바른 입력 1회당 이만큼 y 증가")]
        public float playerSlotHeight = 39f;
        [Tooltip("다음 라운드 시작 시 플레이어를 최초 위치로 tween하는 시간(초)")]
        public float playerResetTweenDuration = 0.3f;

        [Header("라이프")]
        [Tooltip("기회를 보여주는 하트 아이콘 배열(3개). 잘못 입력 시 1개씩 소모, 3번 잘못 시 게임 종료")]
        public Animator animatorPlayer;
        /// <summary>
        /// Its length sets the lives per stage. With a null or empty array, play uses 3 lives and
        /// no hearts are shown.
        /// </summary>
        public GameObject[] hearts;

        /// <summary>
        /// Its horizontal and vertical axes are read each frame in Update as extra arrow input.
        /// </summary>
        public UltimateJoystick joystick;
        /// <summary>
        /// Hidden on desktop players in Start. Their y values are aligned to the first button one
        /// frame after StartGame.
        /// </summary>
        public GameObject[] joystickButtons;
        private int _score;
        private int _remainingHearts;
        private List<MonaegiRoundIndicator> _roundIndicators;
        /// <summary>
        /// The SlotsCount expected keys of the current round, rebuilt by GenerateRandomSequence on
        /// every StartNewRound.
        /// </summary>
        private List<KeyType> _currentSequence;
        /// <summary>
        /// Index of the next key to press, from 0 to SlotsCount. Reaching SlotsCount completes the
        /// round.
        /// </summary>
        private int _currentMissionIndex;
        /// <summary>
        /// Counts the rounds used up in the current stage, whether completed or failed by a wrong
        /// key. It also selects the active indicator and the container offset.
        /// </summary>
        private int _currentRoundIndex;
        private int _currentStageIndex;
        /// <summary>
        /// Space presses toward a SpaceTwice key. The counter is shared by the keyboard and the
        /// on-screen button and is reset at each new round.
        /// </summary>
        private int _spacePressCount;
        private bool _isPlaying;
        /// <summary>
        /// True during the round transition wait. It blocks input but not the timer.
        /// </summary>
        private bool _showingRoundCompleted;
        /// <summary>
        /// True while a stage result panel is up. It pauses both input and the stage timer.
        /// </summary>
        private bool _isStageResultShowing;
        private float _wrongHighlightHideTime;
        private float _stageRemainingTime;
        /// <summary>
        /// Also read by ShowRoundTransitionAndNext. Once this flag is cleared by a time-up or a
        /// stage result, a pending transition exits without starting a round.
        /// </summary>
        private bool _isStageTimerActive;
        private bool _allRoundsClearedSuccessfully;
        /// <summary>
        /// Stays set for the rest of the game. Any failed stage result prevents a successful
        /// EndGame, even if the final stage is cleared.
        /// </summary>
        private bool _anyStageFailed;
        /// <summary>
        /// The axis sign from the previous frame (-1, 0 or 1). It is used to detect the frame the
        /// stick crosses the 0.5 threshold, so a held stick counts only once.
        /// </summary>
        private float _prevJoyHorizontal;
        private float _prevJoyVertical;

        /// <summary>
        /// 라운드 진행 중 여부.
        /// </summary>
        public bool IsPlaying => _isPlaying;

        /// <summary>
        /// 현재 스테이지에서 완료된 라운드 수.
        /// </summary>
        public int CurrentRoundIndex => _currentRoundIndex;

        /// <summary>
        /// 현재 플레이 중인 스테이지 번호(1부터 시작).
        /// _currentStageIndex가 0부터 시작하므로 1을 더한 값을 반환합니다.
        /// </summary>
        public int CurrentStageNumber => _currentStageIndex + 1;

        /// <summary>
        /// 현재 라운드에서 완료한 미션 슬롯 개수(0~11).
        /// 인디케이터의 SetCompletedCount와 동일한 역할.
        /// </summary>
        public int CurrentMissionIndex => _currentMissionIndex;

        /// <summary>
        /// 모든 스테이지를 정상 완료했으면 true.
        /// </summary>
        public bool IsAllRoundsCleared => _allRoundsClearedSuccessfully;

        /// <summary>
        /// 모든 라운드 정상 클리어 시 발행.
        /// </summary>
        public event Action OnAllRoundsCleared;

        /// <summary>
        /// 게임 종료(라운드 실패 또는 모든 라운드 완료) 시 발행.
        /// 실패 시에도 발행됩니다(OnAllRoundsCleared는 정상 완료 시에만).
        /// </summary>
        public event Action OnGameEnd;

        /// <summary>
        /// Runs after Awake. On Windows, macOS and Linux players the on-screen joystick buttons are
        /// turned off. Every other platform, WebGL and the editor included, keeps them.
        /// </summary>
        private void Start()
        {
            bool isStandalone = false;
            if (Application.platform == RuntimePlatform.WindowsPlayer || 
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.LinuxPlayer)
            {
                isStandalone = true;
            }
            else if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                isStandalone = false;
            }

            if (isStandalone && joystickButtons != null)
            {
                foreach (var btn in joystickButtons)
                {
                    if (btn != null)
                    {
                        btn.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the slot list and the indicator cache before any StartGame call, then snaps the
        /// indicator container to its round-0 position.
        /// </summary>
        private void Awake()
        {
            // 컨테이너 할당 시 자식 SlotsCount개 KeySlotUI를 자동으로 missionSlots에 채움(빌드 시 고정 슬롯)
            if (keySlotsContainer != null)
            {
                // The true argument includes inactive children, so slots disabled in the hierarchy
                // are still collected.
                var slots = keySlotsContainer.GetComponentsInChildren<KeySlotUI>(true);
                if (slots != null && slots.Length >= SlotsCount)
                {
                    missionSlots = new List<KeySlotUI>(SlotsCount);
                    for (int i = 0; i < SlotsCount; i++)
                        missionSlots.Add(slots[i]);
                }
            }

            if (startMessageObject != null) startMessageObject.SetActive(false);
            CacheRoundIndicators();
            SetIndicatorContainerPosition(0);
        }

        /// <summary>
        /// completionIndicatorsContainer의 직계 자식 MaxRoundCount개에서 MonaegiRoundIndicator 컴포넌트 캐시.
        /// </summary>
        private void CacheRoundIndicators()
        {
            _roundIndicators = new List<MonaegiRoundIndicator>();
            // With fewer than MaxRoundCount children, the list stays empty and every indicator
            // step becomes a no-op.
            if (completionIndicatorsContainer == null || completionIndicatorsContainer.childCount < MaxRoundCount)
                return;
            for (int i = 0; i < MaxRoundCount; i++)
            {
                var indicator = completionIndicatorsContainer.GetChild(i).GetComponent<MonaegiRoundIndicator>();
                // Children without the component are skipped. The list can then hold fewer than
                // MaxRoundCount entries, and list indices no longer match child indices.
                if (indicator != null) _roundIndicators.Add(indicator);
            }
        }

        private int GetRoundCountForStage(int stageIndex)
        {
            if (stageIndex < 0 || stageIndex >= RoundCountsPerStage.Length)
                return RoundCountsPerStage[RoundCountsPerStage.Length - 1];
            return RoundCountsPerStage[stageIndex];
        }

        private int GetCurrentStageRoundCount() => GetRoundCountForStage(_currentStageIndex);

        /// <summary>
        /// 현재 스테이지에서 표시할 인디케이터 개수. 막대 bg용 10개를 더해 최대까지 표시.
        /// </summary>
        private int GetVisibleIndicatorCount()
        {
            if (_roundIndicators == null) return 0;
            int roundCount = GetCurrentStageRoundCount();
            // The 10 extra indicators form the background past the last round. Stage 1 shows
            // min(10 + 10, 30) = 20 indicators and stage 3 shows min(20 + 10, 30) = 30.
            return Mathf.Min(roundCount + 10, _roundIndicators.Count);
        }

        /// <summary>
        /// 인디케이터 활성화 상태를 앞쪽 N개만 active로 적용. 배치는 바꾸지 않는다.
        /// </summary>
        private void ApplyStageIndicatorVisibility()
        {
            if (_roundIndicators == null) return;
            int visibleCount = GetVisibleIndicatorCount();
            for (int i = 0; i < _roundIndicators.Count; i++)
            {
                if (_roundIndicators[i] != null)
                    _roundIndicators[i].gameObject.SetActive(i < visibleCount);
            }
        }

        /// <summary>
        /// 인디케이터 초기화. 활성/비활성은 라운드 수·10에 맞춰 ApplyStageIndicatorVisibility로 처리.
        /// </summary>
        private void InitializeStageIndicators()
        {
            if (_roundIndicators == null) return;
            ApplyStageIndicatorVisibility();
            int roundCount = GetCurrentStageRoundCount();
            int visibleCount = GetVisibleIndicatorCount();
            // Indicators before roundCount are playable rounds and are reset to inactive; the rest
            // of the visible ones get the background look. With stage 2's 15 rounds, indices 0 to
            // 14 are rounds and 15 to 24 are background.
            for (int i = 0; i < visibleCount && i < _roundIndicators.Count; i++)
            {
                if (_roundIndicators[i] == null) continue;
                if (i < roundCount)
                    _roundIndicators[i].SetAllInactive();
                else
                    _roundIndicators[i].SetAllActiveForBg();
            }
            PositionNpcAtStageLastRound();
        }

        /// <summary>
        /// NPC를 현재 스테이지의 라운드 수 위치 인디케이터 x 위치에 배치합니다.
        /// </summary>
        private void PositionNpcAtStageLastRound()
        {
            if (npcObject == null || _roundIndicators == null) return;
            int roundCount = GetCurrentStageRoundCount();
            // Index roundCount is the first background indicator. When it doesn't exist, the NPC
            // stays where it is.
            if (roundCount >= _roundIndicators.Count) return;
            // The indicator's transform is read as a RectTransform so that its anchored x can be
            // copied.
            var indicatorRect = _roundIndicators[roundCount].transform as RectTransform;
            npcObject.anchoredPosition = new Vector2(indicatorRect.anchoredPosition.x, npcObject.anchoredPosition.y);
        }

        /// <summary>
        /// 게임을 시작합니다.
        /// - 플레이 상태 및 라운드/스테이지 인덱스 초기화
        /// - 인디케이터 컨테이너를 첫 라운드용 x(basePositionX)로 설정
        /// - 플레이어를 최초 위치(playerInitialAnchoredY)로 초기화
        /// - 스테이지 인디케이터 초기화 후 첫 라운드 시작
        /// </summary>
        public void StartGame()
        {
            _isPlaying = true;
            _currentRoundIndex = 0;
            _currentStageIndex = 0;
            _spacePressCount = 0;
            _prevJoyHorizontal = 0f;
            _prevJoyVertical = 0f;
            _score = 0;
            _allRoundsClearedSuccessfully = false;
            _anyStageFailed = false;
            _isStageResultShowing = false;
            _showingRoundCompleted = false;
            // Lives equal the hearts array length, or 3 when no hearts are assigned.
            _remainingHearts = hearts != null && hearts.Length > 0 ? hearts.Length : 3;
            SetHeartsVisible(_remainingHearts);

            // 첫 라운드 시 컨테이너를 basePositionX에 배치
            SetIndicatorContainerPosition(0);

            // 플레이어 초기 위치 설정
            if (playerRectTransform != null)
            {
                var pos = playerRectTransform.anchoredPosition;
                playerRectTransform.anchoredPosition = new Vector2(pos.x, playerInitialAnchoredY);
            }

            // These steps run after the stage index is reset to 0, because the indicators, the
            // timer and the round all read the current stage's round count.
            InitializeStageIndicators();
            ResetStageTimer();

            if (startMessageObject != null) startMessageObject.SetActive(true);

            UpdateScoreUI();
            StartNewRound();
            StartCoroutine(AlignJoystickButtonsYDelayed());
        }

        /// <summary>
        /// Waits one frame before aligning, so the button positions are read after the frame in
        /// which StartGame ran.
        /// </summary>
        private IEnumerator AlignJoystickButtonsYDelayed()
        {
            yield return null;
            AlignJoystickButtonsY(joystickButtons);
        }

        /// <summary>
        /// 조이스틱 버튼들의 Y 기준선을 첫 번째 버튼에 맞춥니다.
        /// </summary>
        private static void AlignJoystickButtonsY(GameObject[] joystickButtons)
        {
            if (joystickButtons == null || joystickButtons.Length < 2) return;
            var firstRect = joystickButtons[0].GetComponent<RectTransform>();
            if (firstRect == null) return;
            // Every other button keeps its own x and takes this y.
            float tY = firstRect.anchoredPosition.y;
            for (int i = 1; i < joystickButtons.Length; i++)
            {
                if (joystickButtons[i] == null) continue;
                var rect = joystickButtons[i].GetComponent<RectTransform>();
                if (rect != null)
                {
                    rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, tY);
                }
            }
        }

        private void SetHeartsVisible(int count)
        {
            if (hearts == null) return;
            for (int i = 0; i < hearts.Length; i++)
            {
                // Hearts with an index below count stay active. A count of 0 or less hides them
                // all.
                if (hearts[i] != null) hearts[i].SetActive(i < count);
            }
        }

        private void SetIndicatorContainerPosition(int roundIndex)
        {
            if (completionIndicatorsContainer == null) return;
            float targetX = indicatorBasePositionX + indicatorMovePerRound * roundIndex;
            var pos = completionIndicatorsContainer.anchoredPosition;
            var targetPos = new Vector2(targetX, pos.y);

            // Round 0 and a zero duration set the position directly, so the reset at the start of
            // a game or stage is immediate.
            if (roundIndex == 0 || indicatorTweenDuration <= 0f)
            {
                completionIndicatorsContainer.anchoredPosition = targetPos;
                return;
            }

            // Killing the tween on the container without completing it stops any earlier move
            // part-way. The new tween then starts from the current position and no two tweens
            // drive anchoredPosition at once.
            DOTween.Kill(completionIndicatorsContainer, complete: false);
            DOTween.To(
                () => completionIndicatorsContainer.anchoredPosition,
                x => completionIndicatorsContainer.anchoredPosition = x,
                targetPos,
                indicatorTweenDuration)
                .SetTarget(completionIndicatorsContainer)
                .SetEase(Ease.OutQuad);
        }

        /// <summary>
        /// 라운드 시작. 슬롯·미션 초기화 후 랜덤 SlotsCount개 키 생성.
        /// </summary>
        private void StartNewRound()
        {
            _currentMissionIndex = 0;
            _spacePressCount = 0;
            // The new round's indicator is cleared and marked as current. Out-of-range round
            // indices skip this step.
            if (_roundIndicators != null && _currentRoundIndex < _roundIndicators.Count && _roundIndicators[_currentRoundIndex] != null)
            {
                _roundIndicators[_currentRoundIndex].SetAllInactive();
                _roundIndicators[_currentRoundIndex].SetRoundCurrent(true);
            }
            GenerateRandomSequence();
            RefreshSlotsUI();
        }

        /// <summary>
        /// _currentSequence를 SlotsCount개 랜덤 KeyType(0~5)으로 채운다.
        /// 빈 리스트면 새로 만들고, 있으면 용량 유지하며 Clear 후 재사용.
        /// </summary>
        private void GenerateRandomSequence()
        {
            if (_currentSequence == null) _currentSequence = new List<KeyType>(SlotsCount);
            _currentSequence.Clear();
            for (int i = 0; i < SlotsCount; i++)
            {
                // Random.Range with int arguments excludes the maximum, so values run from 0 to
                // KeyTypeCount - 1.
                int value = UnityEngine.Random.Range(0, KeyTypeCount);
                _currentSequence.Add((KeyType)value);
            }
        }

        /// <summary>
        /// SlotsCount개 슬롯에 _currentSequence의 KeyType 설정, 현재 미션 슬롯만 하이라이트.
        /// </summary>
        private void RefreshSlotsUI()
        {
            if (missionSlots == null || _currentSequence == null) return;
            // Only the current mission slot is highlighted. Afterwards, the round indicator is set
            // to show how many keys are done.
            for (int i = 0; i < missionSlots.Count && i < _currentSequence.Count; i++)
            {
                if (missionSlots[i] != null)
                {
                    missionSlots[i].SetKeyType(_currentSequence[i]);  // 키 비주얼(화살표)
                    missionSlots[i].SetHighlight(i == _currentMissionIndex);
                }
            }
            if (_roundIndicators != null && _currentRoundIndex < _roundIndicators.Count && _roundIndicators[_currentRoundIndex] != null)
                _roundIndicators[_currentRoundIndex].SetCompletedCount(_currentMissionIndex);
        }

        private void Update()
        {
            // The timer is updated before the early return below, so it keeps counting during the
            // round transition wait.
            UpdateStageTimer();
            if (!_isPlaying || _showingRoundCompleted || _isStageResultShowing) return;
            // Once the round index reaches the stage's count while no transition or panel blocks
            // play, play stops here. This happens, for example, after CancelStageResultWait at the
            // end of a stage.
            if (_currentRoundIndex >= GetCurrentStageRoundCount())
            {
                _isPlaying = false;
                return;
            }

            // 잘못 입력 강조 유지 중이면 시간 경과 시 해제
            if (_wrongHighlightHideTime > 0f && Time.time >= _wrongHighlightHideTime)
            {
                _wrongHighlightHideTime = 0f;
                if (missionSlots != null)
                    for (int i = 0; i < missionSlots.Count; i++)
                        if (missionSlots[i] != null)
                            missionSlots[i].SetWrongHighlight(false);
            }

            // Assumes StartNewRound has filled _currentSequence and that _currentMissionIndex is
            // below SlotsCount.
            KeyType expected = _currentSequence[_currentMissionIndex];
            bool left = Input.GetKeyDown(KeyCode.LeftArrow);
            bool right = Input.GetKeyDown(KeyCode.RightArrow);
            bool up = Input.GetKeyDown(KeyCode.UpArrow);
            bool down = Input.GetKeyDown(KeyCode.DownArrow);

            if (joystick != null)
            {
                float h = joystick.GetHorizontalAxis();
                float v = joystick.GetVerticalAxis();
                
                // An axis value under 0.5 in magnitude counts as neutral. Above that, only its
                // sign matters.
                float currentHSign = Mathf.Abs(h) >= 0.5f ? Mathf.Sign(h) : 0f;
                float currentVSign = Mathf.Abs(v) >= 0.5f ? Mathf.Sign(v) : 0f;

                // A direction fires only on the frame the sign changes into it. For example, h
                // going from -0.3 to -0.7 fires left once, and holding at -0.7 fires nothing more
                // until the stick drops back under the threshold.
                if (currentHSign < 0f && _prevJoyHorizontal >= 0f) left = true;
                else if (currentHSign > 0f && _prevJoyHorizontal <= 0f) right = true;

                if (currentVSign > 0f && _prevJoyVertical <= 0f) up = true;
                else if (currentVSign < 0f && _prevJoyVertical >= 0f) down = true;

                // Both signs are stored even though only one direction is handled below. A
                // diagonal push therefore uses up its vertical edge too.
                _prevJoyHorizontal = currentHSign;
                _prevJoyVertical = currentVSign;
            }

            // Only the first true direction, in the order left, right, up, down, is handled each
            // frame. A diagonal from rest (h -0.7, v 0.6) counts as left only.
            if (left)
            {
                if (expected == KeyType.Left) OnCorrectInput();
                else OnWrongInput();
                return;
            }
            if (right)
            {
                if (expected == KeyType.Right) OnCorrectInput();
                else OnWrongInput();
                return;
            }
            if (up)
            {
                if (expected == KeyType.Up) OnCorrectInput();
                else OnWrongInput();
                return;
            }
            if (down)
            {
                if (expected == KeyType.Down) OnCorrectInput();
                else OnWrongInput();
                return;
            }
            // Space is a wrong input when an arrow is expected. For SpaceTwice, the first press is
            // only counted and the second press completes the key.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (expected == KeyType.SpaceOnce) OnCorrectInput();
                else if (expected == KeyType.SpaceTwice)
                {
                    _spacePressCount++;
                    if (_spacePressCount >= 2)
                    {
                        _spacePressCount = 0;
                        OnCorrectInput();
                    }
                }
                else OnWrongInput();
                return;
            }
        }

        /// <summary>
        /// 화면 Space 버튼 터치. Update의 키보드 Space 처리와 동일하게 현재 기대 키가 Space 계열일 때만 처리.
        /// </summary>
        public void OnSpaceButtonClick()
        {
            // Uses the same gates as Update, except the round-count check.
            if (!_isPlaying || _showingRoundCompleted || _isStageResultShowing) return;

            KeyType expected = _currentSequence[_currentMissionIndex];
            if (expected == KeyType.SpaceOnce)
            {
                OnCorrectInput();
                return;
            }
            if (expected == KeyType.SpaceTwice)
            {
                // Shares the counter with the keyboard, so one key press plus one tap completes a
                // SpaceTwice key.
                _spacePressCount++;
                if (_spacePressCount >= 2)
                {
                    _spacePressCount = 0;
                    OnCorrectInput();
                }
                return;
            }
                
            OnWrongInput();
        }

        /// <summary>
        /// A wrong key costs a heart and ends the current round as failed; the round is not
        /// retried.
        /// </summary>
        private void OnWrongInput()
        {
            if (animatorPlayer != null)
                animatorPlayer.SetTrigger("Fail");

            if (missionSlots != null && _currentMissionIndex < missionSlots.Count && missionSlots[_currentMissionIndex] != null)
                missionSlots[_currentMissionIndex].SetWrongHighlight(true);

            _wrongHighlightHideTime = 0f;

            // A life is taken before the round advances, so losing the last heart ends the stage
            // without moving the indicators.
            _remainingHearts--;
            SetHeartsVisible(_remainingHearts);
            if (_remainingHearts <= 0)
            {
                OnHeartsDepleted();
                return;
            }

            // With lives left, the failed round still counts toward the stage's rounds, and false
            // is passed on. For example, a wrong press in round 10 of a 10-round stage leads to a
            // failed stage result.
            _currentRoundIndex++;
            SetIndicatorContainerPosition(_currentRoundIndex);
            StartCoroutine(ShowRoundTransitionAndNext(false));
        }

        /// <summary>
        /// 하트 3개 모두 소진 시 호출. 1, 2스테이지(인덱스 0,1)면 스테이지 성패 패널 표시, 3스테이지(인덱스 2)면 게임 종료 패널 표시.
        /// </summary>
        private void OnHeartsDepleted()
        {
            // Stage indices 0 and 1 show a failed stage result. The last stage, index 2, ends the
            // game as not cleared.
            if (_currentStageIndex < TotalStageCount - 1)
                ShowStageResultPanel(false);
            else
                EndGame(false);
        }

        private void OnCorrectInput()
        {
            if (animatorPlayer != null)
                animatorPlayer.SetTrigger("Success");

            // Not bounds-checked, so missionSlots needs an entry for every mission index.
            missionSlots[_currentMissionIndex].SetCorrectHighlight();
            _score += correctKeyScore;
            _currentMissionIndex++;
            if (playerRectTransform != null)
            {
                // The player jumps straight to the new height. Only the reset at the end of the
                // round is tweened.
                float targetY = playerInitialAnchoredY + _currentMissionIndex * playerSlotHeight;
                var pos = playerRectTransform.anchoredPosition;
                playerRectTransform.anchoredPosition = new Vector2(pos.x, targetY);
            }
            // The bonus is added only when all SlotsCount keys of the round are correct.
            if (_currentMissionIndex >= SlotsCount)
            {
                // 정상 종료: 현재 라운드 인디케이터까지 SlotsCount 미션 완료로 표시
                if (_roundIndicators != null && _currentRoundIndex < _roundIndicators.Count && _roundIndicators[_currentRoundIndex] != null)
                    _roundIndicators[_currentRoundIndex].SetCompletedCount(SlotsCount);
                _score += roundBonusScore;
                UpdateScoreUI();
                _currentRoundIndex++;
                SetIndicatorContainerPosition(_currentRoundIndex);
                StartCoroutine(ShowRoundTransitionAndNext(true));
            }
            else
            {
                UpdateScoreUI();
                RefreshSlotsUI();
            }
        }

        private void UpdateScoreUI()
        {
            if (scoreText != null)
                scoreText.text = _score.ToString();
        }

        private void ResetStageTimer()
        {
            _stageRemainingTime = stageTimeLimitSeconds;
            _isStageTimerActive = true;
            UpdateStageRemainingTimeUI();
        }

        private void StopStageTimer()
        {
            _isStageTimerActive = false;
        }

        private void UpdateStageRemainingTimeUI()
        {
            if (stageRemainingTimeText == null) return;
            // Rounds up, so a partly elapsed second still shows: 119.3 shows 02:00 and 65.2 shows
            // 01:06. Negative values clamp to 00:00.
            int totalSeconds = Mathf.Max(0, Mathf.CeilToInt(_stageRemainingTime));
            int minutes = totalSeconds / 60;
            int seconds = totalSeconds % 60;
            stageRemainingTimeText.text = $"{minutes:00}:{seconds:00}";
        }

        private void UpdateStageTimer()
        {
            // Pauses while a result panel is up and after StopStageTimer. It still runs during
            // round transitions.
            if (!_isPlaying || !_isStageTimerActive || _isStageResultShowing) return;
            _stageRemainingTime -= Time.deltaTime;
            // Time-up is handled once, because StopStageTimer inside OnStageTimeUp clears the
            // active flag and later frames return early.
            if (_stageRemainingTime <= 0f)
            {
                _stageRemainingTime = 0f;
                UpdateStageRemainingTimeUI();
                OnStageTimeUp();
                return;
            }
            UpdateStageRemainingTimeUI();
        }

        private void OnStageTimeUp()
        {
            StopStageTimer();
            // Uses the same stage split as OnHeartsDepleted: a failed result for stages 1 and 2,
            // and a failed game end on the last stage.
            if (_currentStageIndex < TotalStageCount - 1)
                ShowStageResultPanel(false);
            else
                EndGame(false);
        }

        private IEnumerator ShowRoundTransitionAndNext(bool completedSuccessfully)
        {
            // Blocks input from Update and OnSpaceButtonClick until the wait is over.
            _showingRoundCompleted = true;

            // 다음 라운드를 위해 플레이어 위치를 최초 위치로 tween (player 기준)
            if (playerRectTransform != null && playerResetTweenDuration > 0f)
            {
                float currentX = playerRectTransform.anchoredPosition.x;
                // Stops any earlier tween on the player so that it cannot override this reset.
                DOTween.Kill(playerRectTransform, complete: false);
                DOTween.To(
                    () => playerRectTransform.anchoredPosition,
                    x => playerRectTransform.anchoredPosition = x,
                    new Vector2(currentX, playerInitialAnchoredY),
                    playerResetTweenDuration)
                    .SetTarget(playerRectTransform)
                    .SetEase(Ease.OutQuad);
            }
            else if (playerRectTransform != null)
            {
                var pos = playerRectTransform.anchoredPosition;
                playerRectTransform.anchoredPosition = new Vector2(pos.x, playerInitialAnchoredY);
            }

            yield return new WaitForSeconds(roundCompletedDisplayDuration);

            _showingRoundCompleted = false;
            // If time ran out or the stage ended during the wait, the timer is already stopped and
            // nothing more happens here; the time-up path has already shown its result.
            if (!_isStageTimerActive) yield break;

            // If rounds remain, the next one starts. Otherwise the last stage ends the game, and
            // earlier stages show a result whose outcome comes only from the final round's flag.
            if (_currentRoundIndex < GetCurrentStageRoundCount())
                StartNewRound();
            else if (_currentStageIndex >= TotalStageCount - 1)
                EndGame(completedSuccessfully && !_anyStageFailed);
            else
                ShowStageResultPanel(completedSuccessfully);
        }

        /// <summary>
        /// Every end path fires OnGameEnd. OnAllRoundsCleared fires before it, and only when the
        /// game was cleared.
        /// </summary>
        private void EndGame(bool allStagesClearedSuccessfully)
        {
            StopStageTimer();
            _isPlaying = false;
            if (startMessageObject != null) startMessageObject.SetActive(false);

            if (allStagesClearedSuccessfully)
            {
                _allRoundsClearedSuccessfully = true;
                OnAllRoundsCleared?.Invoke();
            }
            OnGameEnd?.Invoke();
        }

        private void ShowStageResultPanel(bool stageCleared)
        {
            // Stopping the timer and setting the flag together freeze both input and countdown
            // until ContinueToNextStage or CancelStageResultWait is called.
            StopStageTimer();
            _isStageResultShowing = true;
            // A failed result is remembered for the whole game through _anyStageFailed.
            if (!stageCleared) _anyStageFailed = true;
            if (startMessageObject != null) startMessageObject.SetActive(false);
            // Without a GameManager instance no panel appears, and play stays frozen until
            // ContinueToNextStage or CancelStageResultWait is called.
            if (GameManager.Instance != null)
                GameManager.Instance.ShowStageResult(CurrentStageNumber, stageCleared);
        }

        /// <summary>
        /// 클리어 또는 기회 소진 결과 패널의 "다음" 버튼에서 호출. 다음 스테이지로 진행.
        /// </summary>
        public void ContinueToNextStage()
        {
            // Refills lives, resumes play and moves on to the next stage. It is called from a
            // result panel shown in stage 1 or 2.
            _isStageResultShowing = false;
            if (GameManager.Instance != null) GameManager.Instance.HideStageResult();
            {
                _isPlaying = true;
                _remainingHearts = hearts != null && hearts.Length > 0 ? hearts.Length : 3;
                SetHeartsVisible(_remainingHearts);
            }
            StartNextStage();
        }

        /// <summary>
        /// 1, 2스테이지 결과 대기를 취소할 때 호출.
        /// </summary>
        public void CancelStageResultWait()
        {
            // Only clears the panel flag. The stage timer stays stopped, so input resumes without
            // a countdown.
            _isStageResultShowing = false;
        }

        private void StartNextStage()
        {
            // Callers must reach this only after a stage below the last. Past the last stage,
            // GetRoundCountForStage falls back to 20 rounds.
            _currentStageIndex++;
            _currentRoundIndex = 0;
            _currentMissionIndex = 0;
            _spacePressCount = 0;
            SetIndicatorContainerPosition(0);
            if (playerRectTransform != null)
            {
                var pos = playerRectTransform.anchoredPosition;
                playerRectTransform.anchoredPosition = new Vector2(pos.x, playerInitialAnchoredY);
            }
            // Indicators, timer and first round are set up in the same order as in StartGame,
            // after the stage index has changed.
            InitializeStageIndicators();
            ResetStageTimer();
            StartNewRound();
        }

        /// <summary>
        /// 현재 스테이지에서 완료된 라운드 수.
        /// </summary>
        public int GetCompletedRoundCount() => _currentRoundIndex;

        /// <summary>
        /// 모든 스테이지를 정상 완료했으면 true.
        /// </summary>
        public bool GetIsAllRoundsCleared() => IsAllRoundsCleared;

        /// <summary>
        /// 누적 점수(라운드 정상 종료 시 보너스 점수 포함).
        /// </summary>
        public int GetScore() => _score;
    }
}
