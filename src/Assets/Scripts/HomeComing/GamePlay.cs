using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace HomeComing
{
    /// <summary>
    /// 게임 플레이 제어 클래스
    /// 60초 동안 균형을 잡으며 1000m를 이동하고, 250/500/750m 지점에서 선물을 획득하는 게임
    /// </summary>
    public class GamePlay : MonoBehaviour
    {
        [Header("UI 참조")]
        public Text countdownText;               // 카운트다운 텍스트
        public Slider distanceSlider;            // 거리 Slider
        public TextMeshProUGUI distanceText;      // 거리 TextMeshProUGUI

        [Header("캐릭터 및 배경")]
        public CharacterController characterController;
        public BackgroundController backgroundController;
        public Animator characterAnimator;       // 캐릭터 애니메이터 (Walking, FallForward, FallBackward 트리거)

        /// <summary>
        /// Distance is elapsed / TARGET_TIME × 1000, so this must be positive. A value of 0 gives
        /// an infinite distance, which clamps to 1000 and clears the game on the first frame.
        /// </summary>
        public float TARGET_TIME = 60f;                   // 목표 시간 60초

        public RectTransform trophyTargetSampleTransform; // 트로피 도착 예정 위치
        public RectTransform gameMissionClearSign;        // 게임 미션 클리어 표시
        public GameObject[] giftAcquisitionEffects;       // 선물 획득 이펙트 오브젝트

        [Header("선물 획득 전면 UI (3단계 거리 도달 시)")]
        public GameObject giftAcquisitionPopupUI;             // 선물 획득 전면 UI (Image, TextMeshProUGUI 등 포함)
        public Transform[] giftAcquisitionPopupChildren;      // 0, 1, 2 순서로 마일스톤별 팝업 자식
        public TextMeshProUGUI giftAcquisitionDistanceText;   // "N m 달성" 표시
        public TextMeshProUGUI giftAcquisitionItemText;       // 선물 종류 안내 (250/500/750m별 다른 문구)
        /// <summary>
        /// Sized from GIFT_MILESTONE_DISTANCES, so each milestone index has exactly one flag.
        /// Adding a distance grows this array too.
        /// </summary>
        private bool[] giftMilestoneTriggered = new bool[GIFT_MILESTONE_DISTANCES.Length];  // 마일스톤 1회만 발동 (호출 진입부에서 설정)

        [Header("게임 설정")]
        public bool useCountdown = false;        // 카운트다운 사용 여부

        [Header("조이스틱 (선택사항)")]
        public UltimateJoystick joystick;       // 조이스틱 (입력이 있으면 키보드 대신 사용)
        public GameObject[] joystickButtons;    // 조이스틱 버튼들

        private bool gameStarted = false;        // 게임 시작 여부
        private bool isGameCleared = false;      // 게임 클리어 여부
        bool isGameOverInProgress = false;       // 게임 오버 진행 여부
        private float elapsedTime = 0f;          // 경과 시간 (초)
        private const float TARGET_DISTANCE = 1000f;     // 목표 거리 (m)

        // 거리 표시 관련 설정
        private const float DISTANCE_DISPLAY_ACTIVATE_THRESHOLD = 100f;  // distanceText 활성화 거리 임계값
        private const float TROPHY_INITIAL_OFFSET_X = 800f;               // 트로피 초기 X 오프셋
        private const float TROPHY_OFFSCREEN_OFFSET_X = 1200f;            // 트로피 화면 밖 X 오프셋

        private float currentDistance = 0f;
        private float backgroundSpeed = 100f;
        private float baseBalanceRecoveryRate = 5f; // SetSetting으로 설정된 기본 복원력 (단계마다 0.5씩 상승)
        private float balanceRecoveryRate = 5f; // 현재 적용 중인 복원력

        // 트로피 이동 관련 변수
        private Vector2 trophyStartPosition;     // 트로피 초기 위치 (최초 한 번만 저장)
        private Vector2 trophyTargetPosition;     // 트로피 목표 위치
        private bool isTrophyMoving = false;      // 트로피가 이동 중인지
        private bool isTrophyStartPositionInitialized = false;  // 트로피 초기 위치가 설정되었는지

        // 마일스톤마다 중력(fallAcceleration) 증가
        private float currentFallAcceleration = 0f;  // 현재 낙하 가속도 (난이도 추적용)
        private float baseFallAcceleration = 0f;     // SetSetting으로 설정된 기본 낙하 가속도 (라운드 시작 시 복귀)
        private const float FALL_ACCEL_INCREMENT_PER_MILESTONE = 0.1f;  // 각 마일스톤에서 증가량

        // 마일스톤마다 회복력(balanceRecoveryRate) 증가
        private const float BALANCE_RECOVERY_INCREMENT_PER_MILESTONE = 0.5f;  // 각 마일스톤에서 증가량

        //트로피 시작 위치 계산: TARGET_DISTANCE - (TROPHY_INITIAL_OFFSET_X/BGSpeed) * (TARGET_DISTANCE/targetTime)
        static float GetTrophyStartDistance(float bgSpeed, float targetTime)
        {
            // The trophy starts moving this many metres before the goal, so that it slides from
            // x=800 to 0 just as the goal is reached. With speed 100 and time 60 it moves for
            // 800/100 = 8 s, which covers 8 × (1000/60) ≈ 133.3 m, so it starts at ≈ 866.7 m.
            // Mathf.Max keeps a zero speed or time from dividing by zero.
            return TARGET_DISTANCE - (TROPHY_INITIAL_OFFSET_X/Mathf.Max(0.01f, bgSpeed)) * (TARGET_DISTANCE / Mathf.Max(0.01f, targetTime));
        }

        // 코루틴 참조 (중복 실행 방지)
        private Coroutine countdownCoroutine = null;
        private Coroutine gameClearCoroutine = null;
        private Coroutine gameOverCoroutine = null;

        // 선물 획득 시 배경 잠시 멈춤 (거리/클리어 계산 없음)
        private Coroutine giftPopupHideCoroutine = null;
        private bool isGiftPopupShowing = false;
        private const float GIFT_POPUP_DURATION = 1f;

        void Start()
        {
            // 전면 팝업 UI는 게임 시작 전 비활성화 (라운드 종료 시에도 StartGame에서 다시 끔)
            if (giftAcquisitionPopupUI != null)
                giftAcquisitionPopupUI.SetActive(false);

            // 플랫폼별 조이스틱 버튼 비활성화
            bool shouldDisableJoystick = false;
            
            // 데스크톱 빌드(Windows, macOS, Linux)에서는 조이스틱 버튼 비활성화
            if (Application.platform == RuntimePlatform.WindowsPlayer || 
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.LinuxPlayer)
            {
                shouldDisableJoystick = true;
            }
            // 웹(WebGLPlayer)에서는 조이스틱 버튼 표시
            else if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                shouldDisableJoystick = false;
            }
            
            if (shouldDisableJoystick && joystickButtons != null)
            {
                foreach (GameObject btn in joystickButtons)
                {
                    if (btn != null)
                    {
                        btn.SetActive(false);              // 조이스틱 버튼 비활성화
                    }
                }
            }
        }
        
        /// <summary>
        /// 게임 설정값 설정
        /// </summary>
        public void SetSetting(float backgroundSpeed, float balanceRecoveryRate, float fallAcceleration = 0f)
        {
            // Non-positive arguments are ignored and the previous speed or recovery rate stays in
            // force.
            if (backgroundSpeed > 0f)
            {
                this.backgroundSpeed = backgroundSpeed;
            }
            if (balanceRecoveryRate > 0f)
            {
                this.baseBalanceRecoveryRate = balanceRecoveryRate;
                this.balanceRecoveryRate = balanceRecoveryRate;
            }
            
            // CharacterController에 먼저 balanceRecoveryRate 전달 (StopGame에서 초기화에 사용)
            if (characterController != null)
            {
                // Sends the stored rate, so an ignored argument still re-sends the last valid
                // value.
                characterController.SetSettings(this.balanceRecoveryRate);
                
                // 낙하 가속도 설정
                if (fallAcceleration > 0f)
                {
                    characterController.SetFallAcceleration(fallAcceleration);
                    currentFallAcceleration = fallAcceleration;  // 초기값 저장
                    baseFallAcceleration = fallAcceleration;
                }
            }
            // 배경 스크롤 속도 설정
            if (backgroundController != null)
            {
                backgroundController.SetScrollSpeed(this.backgroundSpeed);
            }
        }

        /// <summary>
        /// 게임 시작
        /// </summary>
        public void StartGame()
        {
            elapsedTime = 0f;
            currentDistance = 0f;
            // Milestones raise both values during a round, so each round starts again from the
            // values set by SetSetting.
            balanceRecoveryRate = baseBalanceRecoveryRate; // 라운드 시작 시 기본 복원력 값으로 복귀 (0.5씩 상승하는 난이도)
            currentFallAcceleration = baseFallAcceleration;
            gameStarted = false;
            isGameCleared = false;
            isGameOverInProgress = false;
            isTrophyMoving = false;                          // 트로피 이동 상태 초기화
            for (int i = 0; i < giftMilestoneTriggered.Length; i++)
                giftMilestoneTriggered[i] = false;          // 선물 획득 이펙트 재활성화 허용
            if (giftAcquisitionEffects != null)
            {
                for (int i = 0; i < giftAcquisitionEffects.Length; i++)
                {
                    if (giftAcquisitionEffects[i] != null)
                        giftAcquisitionEffects[i].SetActive(false);
                }
            }
            // 전면 팝업 UI 및 자식 비활성화 (라운드 시작 시)
            if (giftAcquisitionPopupUI != null)
                giftAcquisitionPopupUI.SetActive(false);
            if (giftAcquisitionPopupChildren != null)
            {
                for (int i = 0; i < giftAcquisitionPopupChildren.Length; i++)
                    if (giftAcquisitionPopupChildren[i] != null)
                        giftAcquisitionPopupChildren[i].gameObject.SetActive(false);
            }
            if (giftPopupHideCoroutine != null)
            {
                StopCoroutine(giftPopupHideCoroutine);
                giftPopupHideCoroutine = null;
            }
            isGiftPopupShowing = false;
            // Must run because the gift popup sets timeScale to 0. Without it a round restarted
            // during the popup would stay frozen.
            Time.timeScale = 1f;                             // 배경/타이머 정상 재생
            
            if (distanceSlider != null)
            {
                distanceSlider.minValue = 0f;
                distanceSlider.maxValue = TARGET_DISTANCE;      // 1000m
                distanceSlider.value = 0f;
            }
            
            if (distanceText != null)
            {
                distanceText.text = "0m";
                this.distanceText.gameObject.SetActive(false);          // 초기값에서는 비활성화
            }
            
            // 트로피 초기 위치 저장 (최초 1회)
            if (!isTrophyStartPositionInitialized)
            {
                // The first position seen is kept for every later round. Both gameMissionClearSign
                // and trophyTargetSampleTransform must be assigned before StartGame, because they
                // are read here without a null check.
                trophyStartPosition = gameMissionClearSign.anchoredPosition;
                isTrophyStartPositionInitialized = true;
            }
            
            // 트로피 위치를 초기 위치로 리셋
            gameMissionClearSign.anchoredPosition = trophyStartPosition;
            
            trophyTargetPosition = trophyTargetSampleTransform.anchoredPosition;
            
            // 캐릭터 컨트롤러 및 배경 컨트롤러 초기화
            if (characterController != null)
            {
                // 라운드 시작 시 항상 기본 복원력 값으로 리셋됨
                characterController.SetSettings(balanceRecoveryRate);
                characterController.SetFallAcceleration(currentFallAcceleration);
                // Settings are sent before StopGame, because StopGame uses the recovery rate to
                // reset the character.
                characterController.StopGame(); // 게임 시작 전 초기 상태로 설정
            }
            if (backgroundController != null)
            {
                backgroundController.StopScrolling();
            }

            if (!gameStarted)
            {
                // The reference is kept so that OnEndClear can stop the countdown if the round is
                // left early.
                if (useCountdown) countdownCoroutine=StartCoroutine(StartGameCountdown());     // 카운트다운 시작
                else StartGameDirectly();                              // 바로 시작
            }
            else return;
        }

        /// <summary>
        /// 카운트다운 없이 바로 게임 시작
        /// </summary>
        private void StartGameDirectly()
        {
            if (countdownText != null)
            {
                countdownText.text = ""; // 텍스트 숨김
            }
            
            gameStarted = true;
            
            // 캐릭터 컨트롤러와 배경 컨트롤러 시작
            if (characterController != null)
            {
                characterController.StartGame();
            }
            if (backgroundController != null)
            {
                backgroundController.StartScrolling();
            }
            
            // 걷기 애니메이션 시작 (게임 시작 시점)
            if (characterAnimator != null)
            {
                characterAnimator.SetTrigger("Walking");
            }
        }

        /// <summary>
        /// 카운트다운 코루틴
        /// </summary>
        private IEnumerator StartGameCountdown()
        {
            if (countdownText == null)
            {
                StartGameDirectly();
                yield break;
            }

            for (int countdown = 3; countdown > 0; countdown--)
            {
                countdownText.text = countdown.ToString();
                // This uses scaled time, which is 1 here because StartGame has just reset
                // timeScale.
                yield return new WaitForSeconds(1f);
            }

            countdownText.text = "Start!";
            yield return new WaitForSeconds(1f);
            
            StartGameDirectly();
        }

        void Update()
        {
            // These guards run before any input is read. While cleared, failing or showing the
            // popup, distance and time do not advance.
            if (!gameStarted) return;
            if (isGameCleared) return;
            if (isGameOverInProgress) return;
            // 선물 획득 전면 UI가 떠 있는 동안에는 게임플레이(조작/이동/연출)를 멈춘다.
            if (isGiftPopupShowing) return;

            // 캐릭터 컨트롤러가 게임 오버를 알리면 게임 종료
            if (!isGameOverInProgress && characterController != null && characterController.IsGameOver)
            {
                isGameOverInProgress = true;
                EndGame();
                return;
            }

            float inputDir = 0f;

            // 1. 조이스틱 입력 받기 (조이스틱이 있고 사용 중이면)
            if (joystick != null)
            {
                float joyValue = joystick.GetHorizontalAxis();
                // Any non-zero joystick value overrides the keyboard. The keyboard is read only
                // when the stick is centred.
                if (joyValue != 0f)
                {
                    inputDir = joyValue;
                }
            }

            // 2. 키보드 입력 받기 (조이스틱 입력이 없으면)
            if (inputDir == 0f)
            {
                inputDir = Input.GetAxis("Horizontal");
            }

            // 캐릭터 균형 입력 적용
            if (characterController != null)
            {
                characterController.ApplyBalanceInput(inputDir);
            }

            // Scaled delta time. Frames with timeScale 0 never reach this line, because the popup
            // guard returns earlier.
            elapsedTime += Time.deltaTime;

            
            // 거리를 경과 시간에 비례하여 선형으로 계산
            currentDistance = (elapsedTime / TARGET_TIME) * TARGET_DISTANCE;
            currentDistance = Mathf.Clamp(currentDistance, 0f, TARGET_DISTANCE);

            
            // Slider 업데이트
            if (distanceSlider != null)
            {
                distanceSlider.value = currentDistance;
            }
            
            // TextMeshProUGUI 업데이트 및 표시 여부 제어 (DISTANCE_DISPLAY_ACTIVATE_THRESHOLD 초과 시 활성화)
            if (distanceText != null)
            {
                // Strictly greater than, so the text stays hidden at exactly 100 m.
                bool shouldShow = currentDistance > DISTANCE_DISPLAY_ACTIVATE_THRESHOLD;
                distanceText.gameObject.SetActive(shouldShow);
                if (shouldShow)
                {
                    distanceText.text = $"{Mathf.FloorToInt(currentDistance)}m";
                }
            }

            // 선물 획득 지점(250/500/750m) 도달 시 각 단계별 이펙트만 활성화 (1회)
            if (giftAcquisitionEffects != null || giftAcquisitionPopupUI != null)
            {
                for (int i = 0; i < GIFT_MILESTONE_DISTANCES.Length; i++)
                {
                    // Each milestone fires once per round. StartGame clears the flags.
                    if (!giftMilestoneTriggered[i] && currentDistance >= GIFT_MILESTONE_DISTANCES[i])
                    {
                        giftMilestoneTriggered[i] = true;
                        // 마일스톤에 도달하면 다음 단계의 낙하 가속도 증가 (난이도 상승)
                        if (characterController != null && currentFallAcceleration > 0f)
                        {
                            currentFallAcceleration += FALL_ACCEL_INCREMENT_PER_MILESTONE;
                            characterController.SetFallAcceleration(currentFallAcceleration);
                            Debug.Log($"[귀성] 난이도 상승 - 거리 {GIFT_MILESTONE_DISTANCES[i]}m 도달, fallAcceleration={currentFallAcceleration:F2}");
                        }
                        
                        // 마일스톤에 도달하면 다음 단계의 회복력 증가 (난이도 상승)
                        if (characterController != null && baseBalanceRecoveryRate > 0f)
                        {
                            // Example with a base rate of 5: 5.5 at 250 m, 6.0 at 500 m and 6.5 at
                            // 750 m.
                            balanceRecoveryRate += BALANCE_RECOVERY_INCREMENT_PER_MILESTONE;
                            characterController.SetSettings(balanceRecoveryRate);
                            Debug.Log($"[귀성] 난이도 상승 - 거리 {GIFT_MILESTONE_DISTANCES[i]}m 도달, balanceRecoveryRate={balanceRecoveryRate:F2}");
                        }
                        
                        // Extra milestones without a matching effect, or a missing entry, are
                        // skipped without error.
                        if (giftAcquisitionEffects != null && i < giftAcquisitionEffects.Length && giftAcquisitionEffects[i] != null)
                            giftAcquisitionEffects[i].SetActive(true);
                        if (giftAcquisitionPopupUI != null)
                        {
                            giftAcquisitionPopupUI.SetActive(true);
                            if (giftAcquisitionDistanceText != null)
                                giftAcquisitionDistanceText.text = $"{Mathf.FloorToInt(GIFT_MILESTONE_DISTANCES[i])}m 달성";
                            if (giftAcquisitionItemText != null && i < GIFT_MILESTONE_ITEM_MESSAGES.Length)
                                giftAcquisitionItemText.text = GIFT_MILESTONE_ITEM_MESSAGES[i];
                            // 해당 단계의 팝업 자식만 표시 (인덱스 0,1,2 = 250,500,750m)
                            if (giftAcquisitionPopupChildren != null)
                            {
                                // Only the child whose index matches the milestone stays active (0
                                // → 250 m, 1 → 500 m, 2 → 750 m).
                                for (int c = 0; c < giftAcquisitionPopupChildren.Length; c++)
                                    if (giftAcquisitionPopupChildren[c] != null)
                                        giftAcquisitionPopupChildren[c].gameObject.SetActive(c == i);
                            }
                            // giftAcquisitionPopupUI 켜는 순간부터 1초: 배경 멈춤(시간 정지) + 1초 후 팝업 끄고 시간 재개
                            if (giftPopupHideCoroutine != null) StopCoroutine(giftPopupHideCoroutine);
                            isGiftPopupShowing = true;
                            // timeScale 0 also stalls any scaled-time waits. The hide coroutine
                            // therefore has to wait in real time, or play would never resume.
                            Time.timeScale = 0f;   // 배경(Time.deltaTime 기반 스크롤) 멈춤. StartGame에서 1f로 복구
                            giftPopupHideCoroutine = StartCoroutine(HideGiftPopupAfterDelay());
                        }
                        // If one frame passes two milestones, the second one fires on a later
                        // frame, after the popup closes.
                        break;  // 한 번에 하나의 마일스톤만 처리
                    }
                }
            }

            // 트로피 이동 (특정 거리 이후 왼쪽으로 이동, 0에 도달하면 상시 유지)
            bool shouldMoveTrophy = currentDistance >= GetTrophyStartDistance(this.backgroundSpeed, TARGET_TIME);
            bool isTrophyVisible = gameMissionClearSign != null && gameMissionClearSign.anchoredPosition.x > 0f;
            // Movement continues past the goal distance while the trophy is still right of x=0.
            if (gameMissionClearSign != null && shouldMoveTrophy && (currentDistance < TARGET_DISTANCE || isTrophyVisible))
            {
                if (!isTrophyMoving)
                {
                    // 이동 시작: 초기 위치로 설정
                    isTrophyMoving = true;
                    Vector2 startPos = gameMissionClearSign.anchoredPosition;
                    // The first moving frame only snaps x to 800 and does not move the trophy.
                    // Later frames slide it left.
                    gameMissionClearSign.anchoredPosition = new Vector2(TROPHY_INITIAL_OFFSET_X, startPos.y);
                }
                else
                {
                    Vector2 currentPos = gameMissionClearSign.anchoredPosition;
                    // At backgroundSpeed pixels per second, the 800 px take the same 8 s (at speed
                    // 100) that GetTrophyStartDistance allows, ending at 0.
                    currentPos.x -= backgroundSpeed * Time.deltaTime;
                    if (currentPos.x <= 0f)
                    {
                        currentPos.x = 0f;
                    }
                    gameMissionClearSign.anchoredPosition = currentPos;
                }
            }

            // 거리 1000m 도달 시 게임 클리어
            if (currentDistance >= TARGET_DISTANCE && !isGameCleared)
            {
                GameClear();
                return;
            }
        }

        /// <summary>
        /// 게임 종료 (쓰러짐)
        /// </summary>
        private void EndGame()
        {
            if (backgroundController != null)
            {
                backgroundController.StopScrolling();
            }
            if (characterController != null)
            {
                // The tilt is cleared before the fall animation plays, so the fall starts upright.
                characterController.transform.rotation = Quaternion.identity;
            }
            
            // 게임 종료 시점의 기울기 방향에 따라 애니메이션 결정
            if (characterAnimator != null && characterController != null)
            {
                // Only the sign of the final tilt matters. Exactly 0 counts as a forward fall.
                if (characterController.CurrentTilt > 0f)
                {
                    // 기울기가 양수인 상태에서 게임 종료 -> FallBackward (제자리 쓰러짐)
                    characterAnimator.SetTrigger("FallBackward");
                }
                else
                {
                    // 그 외 -> FallForward (제자리 쓰러짐)
                    characterAnimator.SetTrigger("FallForward");
                }
            }
            // The previous delay is stopped so that only one result transition can be pending.
            if (gameOverCoroutine != null)
                StopCoroutine(gameOverCoroutine);
            gameOverCoroutine = StartCoroutine(GameOverDelay());
        }


        IEnumerator GameOverDelay()
        {
            yield return new WaitForSeconds(1f);
            gameOverCoroutine = null;
            // Cleared before OnEndClear, so the next StartGame is not blocked by a stale game-over
            // flag.
            isGameOverInProgress = false;
            
            OnEndClear();
            GameManager.instance.setState(GameManager.GameState.Result);
        }


        /// <summary>
        /// 게임 클리어 (1000m 도달)
        /// </summary>
        private void GameClear()
        {
            if (isGameCleared) return;
            
            isGameCleared = true;
            // characterController must be assigned here. Setting IsGameOver stops the character's
            // physics.
            characterController.IsGameOver = true;  //물리처리 멈추기
            // 배경 멈추기
            if (backgroundController != null)
            {
                backgroundController.StopScrolling();
            }
            if (gameClearCoroutine != null)
                StopCoroutine(gameClearCoroutine);
            gameClearCoroutine = StartCoroutine(GameClearDelay());
        }

        IEnumerator GameClearDelay()
        {
            // 1초 후 결과 페이지로 이동
            yield return new WaitForSeconds(1f);
            
            OnEndClear();
            GameManager.instance.setState(GameManager.GameState.Result);
            gameClearCoroutine = null;
        }

        /// <summary>
        /// 재시작 버튼
        /// </summary>
        public void OnRestartButton()
        {
            // OnEndClear stops every coroutine and restores timeScale before the new round is set
            // up.
            OnEndClear();
            
            // 시작 플래그 리셋
            gameStarted = false;

            // 게임 다시 시작
            StartGame();
        }


        /// <summary>
        /// 경과 시간 반환 (초)
        /// </summary>
        public float GetElapsedTime()
        {
            return elapsedTime;
        }

        /// <summary>
        /// 현재 거리 반환 (m)
        /// </summary>
        public float GetCurrentDistance()
        {
            return currentDistance;
        }

        /// <summary>
        /// 게임 클리어 여부 반환
        /// </summary>
        public bool GetIsGameCleared()
        {
            return isGameCleared;
        }

        /// <summary>
        /// 게임 정지 및 상태 초기화
        /// </summary>
        private void OnEndClear()
        {
            gameStarted = false;

            // 게임 정지
            if (characterController != null)
            {
                characterController.StopGame();
            }
            
            // 배경 정지
            if (backgroundController != null)
            {
                backgroundController.StopScrolling();
            }

            //코루틴 정리
            if (countdownCoroutine != null) StopCoroutine(countdownCoroutine);
            if (gameClearCoroutine != null) StopCoroutine(gameClearCoroutine);
            if (gameOverCoroutine != null) StopCoroutine(gameOverCoroutine);
            if (giftPopupHideCoroutine != null) StopCoroutine(giftPopupHideCoroutine);
            countdownCoroutine = null;
            gameClearCoroutine = null;
            gameOverCoroutine = null;
            giftPopupHideCoroutine = null;
            isGiftPopupShowing = false;
            // Restores time in case the round ended while the gift popup had it paused.
            Time.timeScale = 1f;
        }

        /// <summary>
        /// 선물 획득 팝업을 1초(실시간) 뒤에 끄고, 시간 흐름을 재개
        /// </summary>
        IEnumerator HideGiftPopupAfterDelay()
        {
            // Real time, because timeScale is 0 while the popup is shown.
            yield return new WaitForSecondsRealtime(GIFT_POPUP_DURATION);
            giftPopupHideCoroutine = null;
            isGiftPopupShowing = false;
            Time.timeScale = 1f;                             // 배경 다시 스크롤(거리/클리어 계산 재개)
            if (giftAcquisitionPopupUI != null)
                giftAcquisitionPopupUI.SetActive(false);
        }
        
        /// <summary>
        /// 나가기 버튼
        /// </summary>
        public void OnExitButton()
        {
            OnEndClear();

            GameManager.instance.setState(GameManager.GameState.Intro);
        }

        /// <summary>
        /// [테스트용] 게임 오버 버튼
        /// </summary>
        public void OnTestGameover()
        {
            // Stops the character first, then runs the same fall and result sequence as a real
            // game over.
            characterController.StopGame();
            
            // 게임 오버 판정
            EndGame();
        }

        // 선물 획득 마일스톤 거리 (m)
        private static readonly float[] GIFT_MILESTONE_DISTANCES = { 250f, 500f, 750f };

        // 선물 획득 지점별 안내 문구 (250m, 500m, 750m 순서)
        private static readonly string[] GIFT_MILESTONE_ITEM_MESSAGES =
        {
            "약과 세트 획득",   // 250m
            "조기 세트 획득",   // 500m
            "용돈 봉투 획득"    // 750m
        };
    }
}
