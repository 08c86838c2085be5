/*
 * Runs a timed threshing game in single-player or two-player mode. Update counts down the round
 * time and switches between a left/right phase and a Space phase. It also turns key presses,
 * joystick swings and on-screen buttons into per-player counts, which drive the counter text and
 * Animator triggers. StartGame is the entry point: it resets the overlays and either starts one
 * timed round or launches the StartTwoPlayerMatch coroutine, which repeats rounds until one side
 * reaches TwoPlayerWinsToEnd wins. Both paths end in GameManager.instance.OnResultButton, after
 * which the getters expose counts and records. Four flags (isPlaying, isGameComplete,
 * _isRoundTransition, _isManualPaused) together gate Update.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GrainHarvest
{
    public class GamePlay : MonoBehaviour
    {
        /// <summary>
        /// Phase lengths in seconds, indexed by phaseIndex while the phase type flips at every
        /// boundary, so type and length drift against each other: LeftRight 10 s, Space 5 s,
        /// LeftRight 15 s, then the index wraps to Space 10 s, LeftRight 5 s, Space 15 s, giving a
        /// 60 s cycle before LeftRight 10 s comes round again.
        /// </summary>
        private static readonly float[] SpacePhaseDurations = { 10f, 5f, 15f };

        [Header("시간 설정")]
        // GameManager에서 읽어올 값이 없을 때만 사용하는 기본 제한 시간(초)
        public float playTimeSeconds = 120f;

        /// <summary>
        /// Indexed by round number minus one in GetRoundStartMessage; rounds past the fifth fall
        /// back to a string built from the number, and the label array below works the same way for
        /// results.
        /// </summary>
        private static readonly string[] TwoPlayerRoundStartMessages = { "첫번째\n승부", "두번째\n승부", "세번째\n승부", "네번째\n승부", "다섯번째\n승부" };
        private static readonly string[] TwoPlayerRoundResultLabels = { "첫번째 승부", "두번째 승부", "세번째 승부", "네번째 승부", "다섯번째 승부" };

        /// <summary>
        /// Result of one two-player round, decided in ShowRoundResultSignAndWait by comparing the
        /// two counts; here it only selects the result line text.
        /// </summary>
        private enum RoundOutcome
        {
            P1Win,
            P2Win,
            Draw
        }

        [Header("게임 모드")]
        public GameMode gameMode;
        [Header("플레이어 화면 그룹")]
        public GameObject singlePlayerGroup;
        public GameObject twoPlayerGroup;

        public TextMeshProUGUI grainCountText;

        [Tooltip("1인용·2인용 공통 UI")]

        [Header("1인용 전용 — singlePlayerGroup 하위")]
        public GameObject leftRightIcon;
        public GameObject spaceIcon;
        public Image handImage;           // 현재 방향키 이미지 표시

        public TextMeshProUGUI remainingTimeText;
        public TextMeshProUGUI cooltimeStatusText;

        public Animator threshAnimator;
        public Animator handAnimator;

        public UltimateJoystick joystick;
        public GameObject[] joystickButtons;// PC 환경에서 숨김

        [Header("2인용 전용 - 공통 (두 플레이어 동일 입력모드·아이콘 1세트)")]
        public GameObject leftRightIcon_2P;
        public GameObject spaceIcon_2P;

        public TextMeshProUGUI remainingTimeText_2P;
        public TextMeshProUGUI cooltimeStatusText_2P;

        [Header("2인용 전용 - 선승 2판 대전")]
        public GameObject TwoPlayerModeStartSign;
        public GameObject TwoPlayerGuideSign;
        [Tooltip("P1 승패 기록. 예: 1승0패")]
        public TextMeshProUGUI p1WinLossRecordText;
        [Tooltip("P2 승패 기록. 예: 0승1패")]
        public TextMeshProUGUI p2WinLossRecordText;
        public GameObject roundResultP1WinSign;
        public GameObject roundResultP2WinSign;
        public GameObject roundResultDrawSign;
        [Tooltip("판 종료 결과 문구. Rich Text 활성화 필요. roundLabel만 140, resultLine은 인스펙터 폰트 크기(165) 사용")]
        public TextMeshProUGUI roundresultText;

        [Header("2인용 전용 - P1 (twoPlayerGroup 하위)")]
        public TextMeshProUGUI grainCountTextP1_2P;
        public Animator threshAnimatorP1_2P;
        public Animator handAnimatorP1_2P;
        public UltimateJoystick joystickP1_2P;
        public GameObject[] joystickButtonsP1_2P;

        [Header("2인용 전용 - P2 (twoPlayerGroup 하위)")]
        public TextMeshProUGUI grainCountTextP2;
        public Animator threshAnimatorP2;
        public Animator handAnimatorP2;
        public UltimateJoystick joystickP2;
        public GameObject[] joystickButtonsP2;

        /// <summary>
        /// A draw adds a win to neither side, so a match can run past three rounds; for example
        /// draw, P1, draw, P1 ends after round four.
        /// </summary>
        private const int TwoPlayerWinsToEnd = 2;
        private const float TwoPlayerStartSignDuration = 3f;
        private const float RoundResultSignDuration = 2f;
        private const float RoundResultMessageDuration = 2f;

        /// <summary>
        /// Holds the sole player's count in single-player mode and P1's count in two-player mode;
        /// both counts are zeroed whenever a round begins.
        /// </summary>
        private int threshedCount = 0;
        private int threshedCountP2 = 0;
        private float remainingTime;
        private bool isPlaying = false;
        private bool isGameComplete = false;
        /// <summary>
        /// True while round result signs are on screen; Update returns early while it is set, so
        /// the timer and input stay frozen.
        /// </summary>
        private bool _isRoundTransition;
        private bool _isManualPaused;
        /// <summary>
        /// Null after a round reset, so the first direction press in either direction scores; after
        /// that only a press opposite to the last accepted one scores.
        /// </summary>
        private bool? lastKeyWasLeft = null;  // bool? 로 null 상태 구분
        private bool? lastKeyWasLeftP2 = null;
        /// <summary>
        /// Incremented by BeginRoundPlay before play starts, so during and after round n it holds
        /// n, which the result message then uses as its label.
        /// </summary>
        private int _currentRound;
        private int _p1RoundWins;
        private int _p2RoundWins;
        private int _p1RoundLosses;
        private int _p2RoundLosses;
        /// <summary>
        /// Kept so StartGame and StopPlayFlow can stop a match in progress instead of letting a
        /// second loop run beside it.
        /// </summary>
        private Coroutine _twoPlayerFlowCoroutine;
        private CountingType currentCountingType;
        /// <summary>
        /// Seconds spent in the current phase; reset to zero at each phase change and at every
        /// round start.
        /// </summary>
        private float phaseElapsed;
        private int phaseIndex;
        /// <summary>
        /// Last thresholded joystick sign (-1, 0 or 1), compared each frame so a held stick fires
        /// only once per swing.
        /// </summary>
        private float previousJoyHorizontal;
        private float previousJoyHorizontalP2;

        /// <summary>
        /// Only standalone desktop players hide the on-screen joystick buttons; WebGL, mobile and
        /// editor runs leave them as placed in the scene.
        /// </summary>
        void Start()
        {
            bool isDesktop = false;

            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
            { isDesktop = true; }
            else if (Application.platform == RuntimePlatform.WebGLPlayer)
            { isDesktop = false; }

            if (isDesktop)
            {
                if (joystickButtons != null)
                {
                    foreach (var btn in joystickButtons)
                        if (btn != null) btn.SetActive(false);
                }

                if (joystickButtonsP1_2P != null)
                {
                    foreach (var btn in joystickButtonsP1_2P)
                        if (btn != null) btn.SetActive(false);
                }

                if (joystickButtonsP2 != null)
                {
                    foreach (var btn in joystickButtonsP2)
                        if (btn != null) btn.SetActive(false);
                }
            }

            // Runs the same UI reset as StartGame so the scene looks right before any round has
            // begun.
            SetPlayerGroupActive();
            SetTwoPlayerMatchUIActive(gameMode == GameMode.TwoPlayer);
            HideRoundResultSigns();
            HideRoundResultMessage();

            if (gameMode == GameMode.SinglePlayer)
            {
                if (grainCountText != null)
                    grainCountText.text = "0";
            }
            else
            {
                if (grainCountTextP1_2P != null)
                    grainCountTextP1_2P.text = "0";
                if (grainCountTextP2 != null)
                    grainCountTextP2.text = "0";
            }

            // Shows icons for whatever currentCountingType holds before a round starts; both
            // round-begin methods set it again.
            RefreshTypeIcon();
        }

        private void SetTwoPlayerMatchUIActive(bool active)
        {
            if (p1WinLossRecordText != null)
                p1WinLossRecordText.gameObject.SetActive(active);
            if (p2WinLossRecordText != null)
                p2WinLossRecordText.gameObject.SetActive(active);
        }

        private void HideRoundResultSigns()
        {
            if (roundResultP1WinSign != null)
                roundResultP1WinSign.SetActive(false);
            if (roundResultP2WinSign != null)
                roundResultP2WinSign.SetActive(false);
            if (roundResultDrawSign != null)
                roundResultDrawSign.SetActive(false);
        }

        /// <summary>
        /// Draws change neither counter, so wins plus losses can be fewer than the rounds played.
        /// </summary>
        private void RefreshWinLossRecordText()
        {
            if (p1WinLossRecordText != null)
                p1WinLossRecordText.text = $"{_p1RoundWins}승{_p1RoundLosses}패";
            if (p2WinLossRecordText != null)
                p2WinLossRecordText.text = $"{_p2RoundWins}승{_p2RoundLosses}패";
        }

        /// <summary>
        /// The text's parent is the overlay root that ShowRoundResultSignAndWait turns on, so both
        /// are turned off here.
        /// </summary>
        private void HideRoundResultMessage()
        {
            if (roundresultText == null)
                return;
            roundresultText.gameObject.SetActive(false);
            if (roundresultText.transform.parent != null)
                roundresultText.transform.parent.gameObject.SetActive(false);
        }

        private string GetRoundStartMessage(int roundNumber)
        {
            if (roundNumber >= 1 && roundNumber <= TwoPlayerRoundStartMessages.Length)
                return TwoPlayerRoundStartMessages[roundNumber - 1];
            return $"{roundNumber}번째\n승부";
        }

        private string GetRoundResultLabel(int roundNumber)
        {
            if (roundNumber >= 1 && roundNumber <= TwoPlayerRoundResultLabels.Length)
                return TwoPlayerRoundResultLabels[roundNumber - 1];
            return $"{roundNumber}번째 승부";
        }

        /// <summary>
        /// The size tag shrinks only the label line to 95; the result line keeps the component's
        /// own font size. For example, round 1 with a P2 win yields the first label wrapped in size
        /// tags, a newline, then the P2 win line.
        /// </summary>
        private string BuildRoundResultMessage(int roundNumber, RoundOutcome outcome)
        {
            string roundLabel = GetRoundResultLabel(roundNumber);
            string resultLine = outcome == RoundOutcome.P1Win
                ? "1P 승리"
                : outcome == RoundOutcome.P2Win
                    ? "2P 승리"
                    : "무승부";

            int roundLabelFontSize = 95;
            return $"<size={roundLabelFontSize}>{roundLabel}</size>\n{resultLine}";
        }

        private void SetPlayerGroupActive()
        {
            if (singlePlayerGroup != null)
                singlePlayerGroup.SetActive(gameMode == GameMode.SinglePlayer);

            if (twoPlayerGroup != null)
                twoPlayerGroup.SetActive(gameMode == GameMode.TwoPlayer);
        }

        /// <summary>
        /// Copies the first button's anchored y to every other button while keeping each one's x.
        /// Arrays with fewer than two entries are left alone, and null entries or entries without a
        /// RectTransform are skipped.
        /// </summary>
        private static void AlignJoystickButtonsY(GameObject[] joystickButtons)
        {
            if (joystickButtons == null || joystickButtons.Length < 2) return;

            RectTransform firstButtonRect = joystickButtons[0].GetComponent<RectTransform>();
            if (firstButtonRect == null) return;

            float sharedY = firstButtonRect.anchoredPosition.y;
            for (int i = 1; i < joystickButtons.Length; i++)
            {
                if (joystickButtons[i] == null) continue;
                RectTransform buttonRect = joystickButtons[i].GetComponent<RectTransform>();
                if (buttonRect == null) continue;

                buttonRect.anchoredPosition = new Vector2(
                    buttonRect.anchoredPosition.x,
                    sharedY);
            }
        }

        // Layout이 적용된 후에 좌표 정렬
        private IEnumerator AlignJoystickButtonsYDelayed()
        {
            yield return null; // Unity가 Layout 계산한 다음 프레임까지 기다림
            // Aligns only the groups of the current mode, since the other group is inactive.
            if (gameMode == GameMode.SinglePlayer)
            {
                AlignJoystickButtonsY(joystickButtons);
            }
            else
            {
                AlignJoystickButtonsY(joystickButtonsP1_2P);
                AlignJoystickButtonsY(joystickButtonsP2);
            }
        }

        /// <summary>
        /// Each frame: gate on the four flags, subtract time, handle timeout, advance the phase,
        /// then read input. On timeout, single-player asks GameManager for results directly, while
        /// two-player only sets isGameComplete, which the match coroutine polls.
        /// </summary>
        void Update()
        {
            if (!isPlaying || isGameComplete || _isManualPaused || _isRoundTransition) return;

            // 시간 차감
            remainingTime -= Time.deltaTime;
            RefreshRemainingTimeText();
            if (remainingTime <= 0f)
            {
                isPlaying = false;
                isGameComplete = true;
                if (gameMode == GameMode.SinglePlayer)
                    GameManager.instance.OnResultButton();
                return; // 타임아웃 시 해당 프레임에는 갯수 타이밍 업데이트 생략
            }

            // 갯수 타입 및 페이즈 업데이트
            UpdateCountingTypePhase();

            // 입력 처리
            if (gameMode == GameMode.SinglePlayer)
            {
                bool leftFired = Input.GetKeyDown(KeyCode.LeftArrow);
                bool rightFired = Input.GetKeyDown(KeyCode.RightArrow);

                if (joystick != null)
                {
                    float h = joystick.GetHorizontalAxis();
                    // Thresholds the axis at half deflection: h = 0.3 gives 0, h = -0.7 gives -1,
                    // h = 0.5 gives 1.
                    float sign = Mathf.Abs(h) >= 0.5f ? Mathf.Sign(h) : 0f;
                    
                    // Fires when the stick enters a side from neutral or from the opposite side,
                    // so a swing from -1 straight to +1 in one frame still fires right.
                    if (sign < 0f && previousJoyHorizontal >= 0f)       
                        leftFired = true;
                    else if (sign > 0f && previousJoyHorizontal <= 0f)  
                        rightFired = true;

                    previousJoyHorizontal = sign;
                }

                bool spaceFired = Input.GetKeyDown(KeyCode.Space);

                // Else-if chain: in single-player mode at most one action runs per frame, with
                // left ahead of right ahead of Space.
                if (leftFired) 
                {
                    PlayHandAnimation("LeftHand");
                    OnDirectionInput(true, false);
                }
                else if (rightFired) 
                {
                    PlayHandAnimation("RightHand");
                    OnDirectionInput(false, false);
                }
                else if (spaceFired)
                {
                    PlayHandAnimation("UpDown");
                    OnSpaceInput(false);
                }
            }
            else
            {
                // Two-player keys are D/G/Q for P1 and the arrows plus L for P2. The checks below
                // are independent ifs, so both players and several actions can register in one
                // frame.
                bool leftFired = Input.GetKeyDown(KeyCode.D);
                bool rightFired = Input.GetKeyDown(KeyCode.G);

                // Falls back to the single-player joystick when no P1 joystick is assigned, and
                // reuses previousJoyHorizontal, which is fine because only one mode's branch runs.
                UltimateJoystick joy1 = joystickP1_2P != null ? joystickP1_2P : joystick;
                if (joy1 != null)
                {
                    float h = joy1.GetHorizontalAxis();
                    float sign = Mathf.Abs(h) >= 0.5f ? Mathf.Sign(h) : 0f;
                    
                    if (sign < 0f && previousJoyHorizontal >= 0f)       
                        leftFired = true;
                    else if (sign > 0f && previousJoyHorizontal <= 0f)  
                        rightFired = true;

                    previousJoyHorizontal = sign;
                }

                bool spaceFired = Input.GetKeyDown(KeyCode.Q);
                
                bool leftFiredP2 = Input.GetKeyDown(KeyCode.LeftArrow);
                bool rightFiredP2 = Input.GetKeyDown(KeyCode.RightArrow);

                if (joystickP2 != null)
                {
                    float hp2 = joystickP2.GetHorizontalAxis();
                    float signp2 = Mathf.Abs(hp2) >= 0.5f ? Mathf.Sign(hp2) : 0f;
                    
                    if (signp2 < 0f && previousJoyHorizontalP2 >= 0f)       
                        leftFiredP2 = true;
                    else if (signp2 > 0f && previousJoyHorizontalP2 <= 0f)  
                        rightFiredP2 = true;

                    previousJoyHorizontalP2 = signp2;
                }

                bool spaceFiredP2 = Input.GetKeyDown(KeyCode.L);

                // P1 처리
                if (leftFired) { PlayHandAnimation("LeftHand"); OnDirectionInput(true, false); }
                if (rightFired) { PlayHandAnimation("RightHand"); OnDirectionInput(false, false); }
                if (spaceFired) { PlayHandAnimation("UpDown"); OnSpaceInput(false); }

                //P2 처리
                if (leftFiredP2) { PlayHandAnimation("LeftHand", true); OnDirectionInput(true, true); }
                if (rightFiredP2) { PlayHandAnimation("RightHand", true); OnDirectionInput(false, true); }
                if (spaceFiredP2) { PlayHandAnimation("UpDown", true); OnSpaceInput(true); }
            }
        }

        /// <summary>
        /// Advances phase time and writes the time left in the phase, clamped at zero with one
        /// decimal, to the status text of the current mode. The wording differs between time left
        /// in the Space phase and time until the Space phase.
        /// </summary>
        private void UpdateCountingTypePhase()
        {
            float duration = SpacePhaseDurations[phaseIndex];
            phaseElapsed += Time.deltaTime;

            if (gameMode == GameMode.SinglePlayer && cooltimeStatusText != null)
            {
                float remainingPhaseTime = Mathf.Max(0f, duration - phaseElapsed);
                if (currentCountingType == CountingType.Space)
                    cooltimeStatusText.text = $"털어내기 {remainingPhaseTime:F1}초 남음";
                else
                    cooltimeStatusText.text = $"털어내기까지 {remainingPhaseTime:F1}초";
            }
            else if (gameMode == GameMode.TwoPlayer && cooltimeStatusText_2P != null)
            {
                float remainingPhaseTime = Mathf.Max(0f, duration - phaseElapsed);
                if (currentCountingType == CountingType.Space)
                    cooltimeStatusText_2P.text = $"털어내기 {remainingPhaseTime:F1}초 남음";
                else
                    cooltimeStatusText_2P.text = $"털어내기까지 {remainingPhaseTime:F1}초";
            }

            // Resets to zero instead of carrying over the excess, so each phase overruns by up to
            // one frame; for example, 10.02 s on a 10 s phase drops the extra 0.02 s.
            if (phaseElapsed >= duration)
            {
                phaseElapsed = 0f;
                phaseIndex = (phaseIndex + 1) % SpacePhaseDurations.Length;
                currentCountingType = currentCountingType == CountingType.Space
                    ? CountingType.LeftRight
                    : CountingType.Space;
                RefreshTypeIcon();
            }
        }

        private void RefreshTypeIcon()
        {
            if (gameMode == GameMode.SinglePlayer)
            {
                if (leftRightIcon != null) leftRightIcon.SetActive(currentCountingType == CountingType.LeftRight);
                if (spaceIcon != null) spaceIcon.SetActive(currentCountingType == CountingType.Space);
            }
            else
            {
                // 2P는 1P와 동일 페이즈 — 아이콘 1세트 공통
                if (leftRightIcon_2P != null) leftRightIcon_2P.SetActive(currentCountingType == CountingType.LeftRight);
                if (spaceIcon_2P != null) spaceIcon_2P.SetActive(currentCountingType == CountingType.Space);
            }
        }

        /// <summary>
        /// Scores a direction only in the LeftRight phase and only if it differs from that player's
        /// last accepted direction. For example, L, L, R, R, L scores 3. The last direction
        /// survives a Space phase, so the first press afterwards must still oppose it.
        /// </summary>
        private void OnDirectionInput(bool isLeft, bool player2)
        {
            if (isGameComplete) return;
            if (player2)
            {
                if (currentCountingType != CountingType.LeftRight) return;

                if (lastKeyWasLeftP2.HasValue && lastKeyWasLeftP2.Value == isLeft) return;
                lastKeyWasLeftP2 = isLeft;
            }
            else
            {
                if (currentCountingType != CountingType.LeftRight) return;

                if (lastKeyWasLeft.HasValue && lastKeyWasLeft.Value == isLeft) return;
                lastKeyWasLeft = isLeft;
            }

            AddThreshCount(isLeft ? "LeftHand" : "RightHand", player2);
        }

        /// <summary>
        /// In the Space phase every press scores; there is no alternation rule.
        /// </summary>
        private void OnSpaceInput(bool player2)
        {
            if (isGameComplete) return;
            if (player2 && currentCountingType != CountingType.Space) return;
            if (!player2 && currentCountingType != CountingType.Space) return;
            AddThreshCount("UpDown", player2);
        }

        /// <summary>
        /// Increments the count, writes it to the counter for the mode, and fires the thresh
        /// Animator with the same trigger name as the hand ("LeftHand", "RightHand" or "UpDown"),
        /// so that controller is expected to define those triggers.
        /// </summary>
        private void AddThreshCount(string handTrigger, bool player2)
        {
            if (player2)
            {
                threshedCountP2++;
                if (grainCountTextP2 != null)
                    grainCountTextP2.text = threshedCountP2.ToString();
                PlaySackAnimationWithTrigger(handTrigger, true);
            }
            else
            {
                threshedCount++;
                TextMeshProUGUI counter = gameMode == GameMode.SinglePlayer ? grainCountText : grainCountTextP1_2P;
                if (counter != null)
                    counter.text = threshedCount.ToString();
                PlaySackAnimationWithTrigger(handTrigger, false);
            }
        }

        /// <summary>
        /// The isActiveAndEnabled check skips animators under the group that SetPlayerGroupActive
        /// turned off.
        /// </summary>
        private void PlayHandAnimation(string handTrigger, bool player2 = false)
        {
            if (player2)
            {
                if (handAnimatorP2 != null && handAnimatorP2.isActiveAndEnabled)
                    handAnimatorP2.SetTrigger(handTrigger);
            }
            else
            {
                Animator anim = gameMode == GameMode.SinglePlayer ? handAnimator : handAnimatorP1_2P;
                if (anim != null && anim.isActiveAndEnabled)
                    anim.SetTrigger(handTrigger);
            }
        }

        private void PlaySackAnimation(CountingType type, bool player2 = false)
        {
            string sackTrigger = type == CountingType.LeftRight ? "LeftRight" : "UpDown";
            if (player2)
            {
                if (threshAnimatorP2 != null && threshAnimatorP2.isActiveAndEnabled)
                    threshAnimatorP2.SetTrigger(sackTrigger);
            }
            else
            {
                Animator anim = gameMode == GameMode.SinglePlayer ? threshAnimator : threshAnimatorP1_2P;
                if (anim != null && anim.isActiveAndEnabled)
                    anim.SetTrigger(sackTrigger);
            }
        }

        private void PlaySackAnimationWithTrigger(string handTrigger, bool player2 = false)
        {
            if (player2)
            {
                if (threshAnimatorP2 != null && threshAnimatorP2.isActiveAndEnabled)
                    threshAnimatorP2.SetTrigger(handTrigger);
            }
            else
            {
                Animator anim = gameMode == GameMode.SinglePlayer ? threshAnimator : threshAnimatorP1_2P;
                if (anim != null && anim.isActiveAndEnabled)
                    anim.SetTrigger(handTrigger);
            }
        }

        // GameManager에서 시작 시 호출해 제한 시간을 설정한다
        public void SetPlayTimeSeconds(float seconds)
        {
            if (seconds > 0f)
                playTimeSeconds = seconds;
        }

        /// <summary>
        /// Any running match coroutine is stopped first, so calling StartGame again restarts
        /// cleanly instead of running two match loops.
        /// </summary>
        public void StartGame()
        {
            SetPlayerGroupActive();
            SetTwoPlayerMatchUIActive(gameMode == GameMode.TwoPlayer);
            HideRoundResultSigns();
            HideRoundResultMessage();

            if (TwoPlayerModeStartSign != null)
                TwoPlayerModeStartSign.SetActive(false);
            
            if (TwoPlayerGuideSign != null)
                TwoPlayerGuideSign.SetActive(false);

            if (_twoPlayerFlowCoroutine != null)
            {
                StopCoroutine(_twoPlayerFlowCoroutine);
                _twoPlayerFlowCoroutine = null;
            }

            if (gameMode == GameMode.TwoPlayer)
            {
                _twoPlayerFlowCoroutine = StartCoroutine(StartTwoPlayerMatch());
            }
            else
            {
                BeginSinglePlayerRound();
            }
        }

        /// <summary>
        /// Shows the numbered start sign for TwoPlayerStartSignDuration seconds, then the guide
        /// sign. The text is set first, and the search includes inactive children, so it is found
        /// while the sign is still hidden. Without a start sign there is no wait.
        /// </summary>
        private IEnumerator ShowTwoPlayerRoundStartSign(int roundNumber)
        {
            if (TwoPlayerGuideSign != null)
                TwoPlayerGuideSign.SetActive(false);

            if (TwoPlayerModeStartSign != null)
            {
                TextMeshProUGUI messageText = TwoPlayerModeStartSign.GetComponentInChildren<TextMeshProUGUI>(true);
                if (messageText != null)
                    messageText.text = GetRoundStartMessage(roundNumber);

                Debug.Log("TwoPlayerModeStartSign: " + TwoPlayerModeStartSign.activeSelf.ToString());
                Debug.Log("TwoPlayerModeStartSign: duration: " + TwoPlayerStartSignDuration.ToString());
                TwoPlayerModeStartSign.SetActive(true);
                yield return new WaitForSeconds(TwoPlayerStartSignDuration);
                TwoPlayerModeStartSign.SetActive(false);
            }

            if (TwoPlayerGuideSign != null)
                TwoPlayerGuideSign.SetActive(true);
        }

        /// <summary>
        /// Resets the record, then loops: start sign, BeginRoundPlay, wait for the timeout, show
        /// the result, update the record. It stops once either side reaches TwoPlayerWinsToEnd.
        /// </summary>
        private IEnumerator StartTwoPlayerMatch()
        {
            _currentRound = 0;
            _p1RoundWins = 0;
            _p2RoundWins = 0;
            _p1RoundLosses = 0;
            _p2RoundLosses = 0;
            RefreshWinLossRecordText();

            while (_p1RoundWins < TwoPlayerWinsToEnd && _p2RoundWins < TwoPlayerWinsToEnd)
            {
                yield return ShowTwoPlayerRoundStartSign(_currentRound + 1);
                BeginRoundPlay();

                // Polled every frame until Update's timeout (or the test button) sets
                // isGameComplete.
                while (!isGameComplete)
                    yield return null;

                yield return ShowRoundResultSignAndWait();
                RefreshWinLossRecordText();

                // On match end isGameComplete is left true, so Update stays idle while GameManager
                // shows the results.
                if (_p1RoundWins >= TwoPlayerWinsToEnd || _p2RoundWins >= TwoPlayerWinsToEnd)
                {
                    if (TwoPlayerGuideSign != null)
                        TwoPlayerGuideSign.SetActive(false);

                    GameManager.instance.OnResultButton();
                    _twoPlayerFlowCoroutine = null;
                    yield break;
                }

                // Cleared here and again in BeginRoundPlay; until the next round begins, isPlaying
                // is still true but the start sign plays while Update's remaining-time check is
                // skipped by nothing but this flag.
                isGameComplete = false;
            }

            _twoPlayerFlowCoroutine = null;
        }

        /// <summary>
        /// Raises _isRoundTransition, shows the outcome sign for RoundResultSignDuration seconds,
        /// then the labelled message for RoundResultMessageDuration seconds, and finally hides
        /// both. The message step and its wait happen only when roundresultText is assigned.
        /// </summary>
        private IEnumerator ShowRoundResultSignAndWait()
        {
            _isRoundTransition = true;

            if (TwoPlayerGuideSign != null)
                TwoPlayerGuideSign.SetActive(false);

            // 이전 판 표시가 남아 있으면 이번 판 사인/문구와 겹쳐 보인다
            HideRoundResultSigns();
            HideRoundResultMessage();

            RoundOutcome outcome;
            // Equal counts, including 0 to 0, are a draw that changes neither player's wins or
            // losses.
            if (threshedCount > threshedCountP2)
            {
                _p1RoundWins++;
                _p2RoundLosses++;
                outcome = RoundOutcome.P1Win;
                if (roundResultP1WinSign != null)
                    roundResultP1WinSign.SetActive(true);
            }
            else if (threshedCountP2 > threshedCount)
            {
                _p2RoundWins++;
                _p1RoundLosses++;
                outcome = RoundOutcome.P2Win;
                if (roundResultP2WinSign != null)
                    roundResultP2WinSign.SetActive(true);
            }
            else
            {
                outcome = RoundOutcome.Draw;
                if (roundResultDrawSign != null)
                    roundResultDrawSign.SetActive(true);
            }

            yield return new WaitForSeconds(RoundResultSignDuration);

            if (roundresultText != null)
            {
                roundresultText.text = BuildRoundResultMessage(_currentRound, outcome);

                Transform overlayRoot = roundresultText.transform.parent;
                if (overlayRoot != null)
                    overlayRoot.gameObject.SetActive(true);

                roundresultText.gameObject.SetActive(true);
                yield return new WaitForSeconds(RoundResultMessageDuration);
                HideRoundResultMessage();
                HideRoundResultSigns();
            }

            _isRoundTransition = false;
        }

        /// <summary>
        /// Resets all per-round state for a two-player round. It zeroes only the two-player counter
        /// texts and bumps _currentRound before play.
        /// </summary>
        private void BeginRoundPlay()
        {
            _currentRound++;
            threshedCount = 0;
            threshedCountP2 = 0;
            remainingTime = playTimeSeconds;
            isPlaying = true;
            isGameComplete = false;
            _isRoundTransition = false;
            lastKeyWasLeft = null;
            lastKeyWasLeftP2 = null;
            previousJoyHorizontal = 0f;
            previousJoyHorizontalP2 = 0f;

            currentCountingType = CountingType.LeftRight; // 게임 시작은 항상 좌우갯수 타입으로 시작
            phaseElapsed = 0f; // 쿨 타임 초기화
            phaseIndex = 0;
            RefreshTypeIcon();
            // Layout 적용 후 좌표 정렬
            StartCoroutine(AlignJoystickButtonsYDelayed());

            if (grainCountTextP1_2P != null)
                grainCountTextP1_2P.text = "0";
            if (grainCountTextP2 != null)
                grainCountTextP2.text = "0";

            RefreshRemainingTimeText();
        }

        /// <summary>
        /// Same reset as BeginRoundPlay but without the round counter, and it zeroes the
        /// single-player counter text.
        /// </summary>
        private void BeginSinglePlayerRound()
        {
            threshedCount = 0;
            threshedCountP2 = 0;
            remainingTime = playTimeSeconds;
            isPlaying = true;
            isGameComplete = false;
            _isRoundTransition = false;
            lastKeyWasLeft = null;
            lastKeyWasLeftP2 = null;
            previousJoyHorizontal = 0f;
            previousJoyHorizontalP2 = 0f;

            currentCountingType = CountingType.LeftRight;
            phaseElapsed = 0f;
            phaseIndex = 0;
            RefreshTypeIcon();
            // Layout 적용 후 좌표 정렬
            StartCoroutine(AlignJoystickButtonsYDelayed());

            if (grainCountText != null)
                grainCountText.text = "0";

            RefreshRemainingTimeText();
        }

        /// <summary>
        /// Rounds up so the display reaches 00:00 only at timeout: 119.2 s shows 02:00, 0.4 s shows
        /// 00:01, and negative values clamp to 00:00.
        /// </summary>
        private void RefreshRemainingTimeText()
        {
            TextMeshProUGUI timeText = gameMode == GameMode.SinglePlayer ? remainingTimeText : remainingTimeText_2P;
            if (timeText == null) return;

            int totalSeconds = Mathf.CeilToInt(Mathf.Max(0f, remainingTime));
            int minutes = totalSeconds / 60;
            int seconds = totalSeconds % 60;
            timeText.text = $"남은 시간 {minutes:00}:{seconds:00}";
        }

        // GameManager 점수 전송용
        public int GetThreshedCount() => threshedCount;
        /// <summary>
        /// Returns the same field as GetThreshedCount, since P1's count and the single-player count
        /// share threshedCount.
        /// </summary>
        public int GetThreshedCountP1() => threshedCount;
        public int GetThreshedCountP2() => threshedCountP2;
        public int GetP1RoundWins() => _p1RoundWins;
        public int GetP2RoundWins() => _p2RoundWins;
        public int GetP1RoundLosses() => _p1RoundLosses;
        public int GetP2RoundLosses() => _p2RoundLosses;

        // 설정된 총 제한 시간(초)을 반환 — GameManager에서 소요 시간 계산에 사용
        public float GetPlayTimeSeconds() => playTimeSeconds;

        // 실제 플레이에 소요된 시간(초) — 총 제한 시간 - 남은 시간
        public float GetElapsedTime() => playTimeSeconds - Mathf.Max(0f, remainingTime);

        /// <summary>
        /// Called from OnExitButton; it stops the match coroutine, idles Update through isPlaying,
        /// and hides every overlay and sign. isGameComplete is left as it was.
        /// </summary>
        private void StopPlayFlow()
        {
            if (_twoPlayerFlowCoroutine != null)
            {
                StopCoroutine(_twoPlayerFlowCoroutine);
                _twoPlayerFlowCoroutine = null;
            }

            isPlaying = false;
            _isRoundTransition = false;
            HideRoundResultSigns();
            HideRoundResultMessage();
            if (TwoPlayerModeStartSign != null)
                TwoPlayerModeStartSign.SetActive(false);
            if (TwoPlayerGuideSign != null)
                TwoPlayerGuideSign.SetActive(false);
        }

        // =====================
        // 버튼 연결용 함수들
        // =====================

        // 1인용 Space 버튼
        public void OnSpaceButtonClick()
        {
            // Mirrors the Space key path, but does nothing outside single-player mode or when no
            // round is running.
            if (gameMode != GameMode.SinglePlayer || !isPlaying || isGameComplete) return;
            PlayHandAnimation("UpDown");
            OnSpaceInput(false);
        }

        // 2인용 Space 버튼 (playerIndex: 0 = P1, 1 = P2)
        public void OnSpaceButtonClick2P(int playerIndex)
        {
            if (gameMode != GameMode.TwoPlayer || !isPlaying || isGameComplete) return;
            // Any index other than 0 is treated as P2.
            bool isP2 = playerIndex != 0;
            PlayHandAnimation("UpDown", isP2);
            OnSpaceInput(isP2);
        }
        
        public void OnRestartButton()
        {
            // Restarts by asking GameManager for the Play state; what that state change does is
            // handled there.
            GameManager.instance.SetState(GameManager.GameState.Play);
        }

        // 나가기 버튼
        public void OnExitButton()
        {
            StopPlayFlow();
            GameManager.instance.SetState(GameManager.GameState.Intro);
        }

        // 테스트용 게임 종료 버튼 (즉시 종료)
        public void OnTestEndGameButton()
        {
            // Sets the time to zero so the next Update takes the normal timeout path, including
            // the per-mode result handling.
            if (isPlaying && !isGameComplete)
                remainingTime = 0f;
        }

        /// <summary>
        /// Pauses before opening the manual; Update stays idle until SetManualPaused(false) is
        /// called.
        /// </summary>
        public void OnShowManual()
        {
            _isManualPaused = true;
            GameManager.instance.OnManualButton();
        }
        
        public void SetManualPaused(bool paused) => _isManualPaused = paused;
    }
}
