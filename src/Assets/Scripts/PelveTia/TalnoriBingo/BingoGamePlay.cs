/*
 * Drives a staged bingo game. StartGame resets stage state, clears the board and refills the hand.
 * Each placement reported through NotifyCardPlaced is applied to the card and compared with the
 * line-completion flags taken just before it, and the difference becomes progress for the current
 * BingoStageRule. When that rule reports completion, a coroutine waits, then advances
 * _currentStageIndex and resets board and hand, or ends the game after the last stage; a full
 * board ends it as a failure. The _isPlaying, _gameEnded and _isStageTransitioning flags gate
 * placements, and OnGameEnd fires once per game with the cleared stage count.
 */
using System.Collections;
using PelveTia.TalnoriBingo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PelveTia.TalnoriBingo
{
    /// <summary>
    /// 게임 오브젝트에 붙이는 메인 게임 플레이 스크립트입니다.
    /// </summary>
    public class BingoGamePlay : MonoBehaviour
    {
        [Header("빙고판")]
        public BingoCard bingoCard;

        [Header("손패")]
        [Tooltip("게임 시작 시 손패 5장 새로 채움")]
        public TalCardContainer talCardContainer;

        [Header("스테이지 (5단계)")]
        [Tooltip("비어 있거나 길이가 5 미만이면 기본 규칙 사용. 1단계 예: 양반탈·말뚝이탈 빙고 3개")]
        public BingoStageRule[] stages;

        [Header("테스트 - 다롱이 확률")]
        [Tooltip("슬라이더 값(0~1)이 TalCardContainer.jokerChanceOnBingo에 적용됨")]
        public Slider jokerChanceSlider;
        [Tooltip("다롱이 확률 N% 표시")]
        public TextMeshProUGUI jokerChanceText;

        [Header("UI")]
        [Tooltip("현재 단계 목표 설명 (예: 1단계: 양반탈 또는 말뚝이탈 빙고 3개)")]
        public TextMeshProUGUI stageGoalText;
        [Tooltip("현재 단계 목표 달성 빙고 수 3자리 (예: 002)")]
        public TextMeshProUGUI bingoCompletionText;

        private bool _isPlaying = false;
        private bool _gameEnded = false;
        /// <summary>
        /// True from the start of CompleteStageAfterDelay until it finishes or is stopped;
        /// NotifyCardPlaced rejects placements while it is set, so the board cannot change during
        /// the clear delay.
        /// </summary>
        private bool _isStageTransitioning = false;

        /// <summary>
        /// Zero-based index into _activeStages, reset only by StartGame; after the last clear it
        /// equals TalDef.StageCount.
        /// </summary>
        private int _currentStageIndex;
        /// <summary>
        /// Sum of the qualifying counts from ApplyStageProgress over every stage of this game;
        /// unlike _stageProgress it is not reset between stages.
        /// </summary>
        private int _totalQualifyingBingoCount;

        /// <summary>
        /// Either the inspector stages array or a fresh default set; every rule lookup goes through
        /// this field, never through stages directly.
        /// </summary>
        private BingoStageRule[] _activeStages;
        /// <summary>
        /// One progress object reused for every stage; ResetStageProgressForCurrentStage zeroes and
        /// resizes it with the current rule, and the current goal sign is handed this same
        /// instance.
        /// </summary>
        private readonly BingoStageProgress _stageProgress = new BingoStageProgress();

        [Header("빙고 라인 이펙트 (4종)")]
        [Tooltip("순서: [0]가로 [1]세로 [2]좌상→우하 대각 [3]좌하→우상 대각")]
        public Transform[] bingoLineSigns;
        [Tooltip("이펙트를 자동으로 끄기까지 시간(초). 0이면 다음 빙고 전까지 유지.")]
        public float bingoLineSignDisplayDuration = 0.5f;

        [Tooltip("하위 자식 5개 = 스테이지 0~4 표시. 현재 스테이지 인덱스만 active")]
        public Transform stageSignContainer;
        [Tooltip("하위 자식 5개 = 스테이지 0~4 미션 목표 그림. 현재 스테이지 인덱스만 active")]
        public Transform stageGoalsignContainer;

        [Tooltip("스테이지 클리어 후 다음 단계로 넘어가기 전 대기 시간(초)")]
        public float stageClearDelay = 1f;

        /// <summary>
        /// Pending auto-hide for the line signs, kept so a newer bingo or a restart can stop it
        /// before it hides freshly shown signs.
        /// </summary>
        private Coroutine _hideBingoLineSignsCoroutine;
        /// <summary>
        /// Held so StartGame and OnDestroy can cancel a pending stage advance.
        /// </summary>
        private Coroutine _stageTransitionCoroutine;
        private BingoStageGoalSign[] _stageGoalSigns;

        public event System.Action<int> OnGameEnd;

        public bool IsPlaying => _isPlaying;
        public int CurrentStageNumber => _currentStageIndex + 1;
        public BingoStageProgress StageProgress => _stageProgress;
        /// <summary>
        /// Set to the finished stage's number as each stage clears and to TalDef.StageCount on a
        /// full win; on a board-full loss it keeps the last cleared count.
        /// </summary>
        public int LastClearedStageCount { get; private set; }
        public bool LastGameSuccess { get; private set; }
        /// <summary>호환용: 조건에 맞는 빙고 줄 합 (결과 화면 등)</summary>
        public int LastBingoLineCount { get; private set; }
        public int TotalQualifyingBingoCount => _totalQualifyingBingoCount;

        private void Awake()
        {
            // Rules and goal sign components are resolved here, before Start, so that
            // RefreshStageUi in Start can read them.
            EnsureStagesConfigured();
            EnsureStageGoalSignComponents();
        }

        private void Reset()
        {
            // Unity calls Reset when the component is added or reset in the editor, so the
            // inspector starts with the default rule set.
            stages = BingoStageDefaults.Create();
        }

        private void EnsureStagesConfigured()
        {
            // For example, a null array or one with fewer entries than TalDef.StageCount falls
            // back to defaults, and the inspector array itself is left untouched.
            if (stages == null || stages.Length < TalDef.StageCount)
            {
                _activeStages = BingoStageDefaults.Create();
                return;
            }
            _activeStages = stages;
        }

        /// <summary>
        /// Null whenever the index is outside _activeStages; callers check for null before reading
        /// the rule.
        /// </summary>
        private BingoStageRule CurrentStageRule =>
            _activeStages != null && _currentStageIndex >= 0 && _currentStageIndex < _activeStages.Length
                ? _activeStages[_currentStageIndex]
                : null;

        private void Start()
        {
            if (jokerChanceSlider != null)
            {
                // Pushes the slider's starting value into the container before listening, so both
                // agree from the first frame.
                ApplyJokerChanceFromSlider(jokerChanceSlider.value);
                jokerChanceSlider.onValueChanged.AddListener(ApplyJokerChanceFromSlider);
            }

            if (jokerChanceText != null && talCardContainer != null && jokerChanceSlider != null)
            {
                jokerChanceText.text = $"빙고다롱이 확률 {Mathf.RoundToInt(jokerChanceSlider.value * 100f)}%";
                // Assigning a different value raises onValueChanged, which routes through
                // ApplyJokerChanceFromSlider and rewrites the label.
                jokerChanceSlider.value = talCardContainer.jokerChanceOnBingo;
            }

            // Shows the first stage's goal before any StartGame call, since _currentStageIndex is
            // still zero.
            RefreshStageUi();
            DeactivateAllBingoLineSignObjects();
        }

        private void OnDestroy()
        {
            if (jokerChanceSlider != null)
                jokerChanceSlider.onValueChanged.RemoveListener(ApplyJokerChanceFromSlider);
            StopStageTransitionCoroutine();
        }

        private void StopStageTransitionCoroutine()
        {
            if (_stageTransitionCoroutine == null)
                return;
            // The flag is cleared here because a stopped coroutine never reaches its own reset at
            // the end of CompleteStageAfterDelay; without it, placements would stay blocked.
            StopCoroutine(_stageTransitionCoroutine);
            _stageTransitionCoroutine = null;
            _isStageTransitioning = false;
        }

        private void ApplyJokerChanceFromSlider(float value)
        {
            if (talCardContainer != null)
                talCardContainer.jokerChanceOnBingo = Mathf.Clamp01(value);

            if (jokerChanceText != null)
                jokerChanceText.text = $"빙고다롱이 확률 {Mathf.RoundToInt(Mathf.Clamp01(value) * 100f)}%";
        }

        public void StartGame()
        {
            // Rules are resolved before the index reset so that ResetStageProgressForCurrentStage
            // below sizes progress with the first stage's rule.
            EnsureStagesConfigured();
            EnsureStageGoalSignComponents();
            // Cancelling first stops a clear delay left over from an earlier game from advancing
            // the new game's stage.
            StopStageTransitionCoroutine();

            _isPlaying = true;
            _gameEnded = false;
            LastGameSuccess = false;
            _currentStageIndex = 0;
            _totalQualifyingBingoCount = 0;
            LastClearedStageCount = 0;

            ResetStageProgressForCurrentStage();
            RefreshStageUi();
            HideAllBingoLineSigns();
            ResetBoardAndHand();
        }

        private void ResetBoardAndHand()
        {
            if (bingoCard != null)
                bingoCard.ClearBoard();

            if (talCardContainer != null)
                talCardContainer.FillAllWithRandom();
        }

        private void RefreshStageUi()
        {
            var rule = CurrentStageRule;
            if (stageGoalText != null && rule != null)
                stageGoalText.text = rule.BuildGoalDescription(CurrentStageNumber);

            RefreshBingoCompletionText();
            RefreshStageSign();
            RefreshStageGoalSigns();
        }

        private void EnsureStageGoalSignComponents()
        {
            if (stageGoalsignContainer == null)
                return;

            var count = stageGoalsignContainer.childCount;
            // The array is rebuilt on every call and sized by child count, so each child's index
            // lines up with a stage index, which Initialize receives.
            _stageGoalSigns = new BingoStageGoalSign[count];

            for (int i = 0; i < count; i++)
            {
                var child = stageGoalsignContainer.GetChild(i);
                if (child == null)
                    continue;

                var sign = child.GetComponent<BingoStageGoalSign>();
                if (sign == null)
                    sign = child.gameObject.AddComponent<BingoStageGoalSign>();

                sign.Initialize(i);
                _stageGoalSigns[i] = sign;
            }
        }

        private void RefreshStageGoalSigns()
        {
            // Lazy retry covers a container assigned after Awake; if the container is still
            // missing, nothing is refreshed.
            if (_stageGoalSigns == null || _stageGoalSigns.Length == 0)
            {
                EnsureStageGoalSignComponents();
                if (_stageGoalSigns == null)
                    return;
            }

            for (int i = 0; i < _stageGoalSigns.Length; i++)
            {
                var sign = _stageGoalSigns[i];
                if (sign == null)
                    continue;

                var rule = _activeStages != null && i < _activeStages.Length
                    ? _activeStages[i]
                    : null;

                // Only the current stage's sign receives live progress; the others get null, which
                // BuildMissionProgressLabel shows as zero progress.
                bool isCurrentStage = i == _currentStageIndex;
                if (isCurrentStage)
                    sign.Refresh(rule, _stageProgress);
                else
                    sign.Refresh(rule, null);
            }
        }

        /// <summary>
        /// 스테이지 표시 UI: 해당 스테이지 인덱스만 활성, 나머지 비활성
        /// </summary>
        private void RefreshStageSign()
        {
            RefreshStageContainerChild(stageSignContainer, _currentStageIndex);
            // The goal sign container is toggled here too, so only the current stage's goal sign
            // is visible.
            RefreshStageContainerChild(stageGoalsignContainer, _currentStageIndex);
        }

        private static void RefreshStageContainerChild(Transform container, int stageIndex)
        {
            if (container == null)
                return;

            int childCount = container.childCount;
            for (int i = 0; i < childCount; i++)
            {
                var child = container.GetChild(i);
                if (child == null)
                    continue;
                // One child is active only when it sits at stageIndex and stageIndex is below
                // TalDef.StageCount; all others are hidden.
                child.gameObject.SetActive(i == stageIndex && stageIndex < TalDef.StageCount);
            }
        }

        private void ResetStageProgressForCurrentStage()
        {
            var rule = CurrentStageRule;
            if (rule != null)
                rule.ResetProgress(_stageProgress);
        }

        private void RefreshBingoCompletionText()
        {
            if (bingoCompletionText == null)
                return;

            var rule = CurrentStageRule;
            bingoCompletionText.text = rule != null
                ? rule.BuildProgressText(_stageProgress)
                : "000";
        }

        /// <summary>
        /// 탈카드를 놓은 뒤 호출.
        /// </summary>
        /// <returns>true면 이번 배치가 반영됨. 새 빙고 줄 완성 여부는 bingoLineCompleted</returns>
        public bool NotifyCardPlaced(int cellIndex, int talTypeId, out bool bingoLineCompleted)
        {
            bingoLineCompleted = false;
            // Rejects placements before the game starts, after it ends, during a stage clear delay
            // or when there is no card; the out flag stays false for rejected calls.
            if (!_isPlaying || _gameEnded || _isStageTransitioning || bingoCard == null)
                return false;

            // This snapshot is taken before PlaceTal so that the comparison afterwards isolates
            // the lines completed by this move alone.
            var flagsBefore = bingoCard.GetLineCompletionFlags();
            if (!bingoCard.PlaceTal(cellIndex, talTypeId))
                return false;

            var flagsAfter = bingoCard.GetLineCompletionFlags();
            int newLines = CountNewlyCompletedLines(flagsBefore, flagsAfter);
            bingoLineCompleted = newLines > 0;

            if (newLines > 0)
            {
                // Progress, counters and line signs run before ClearNewlyCompletedLines so they
                // read the board as it stood right after placement.
                ApplyStageProgress(CurrentStageRule, flagsBefore, flagsAfter, talTypeId, newLines);
                RefreshBingoCompletionText();
                RefreshStageGoalSigns();
                ShowNewlyCompletedLineSignEffects(flagsBefore, flagsAfter);
            bingoCard.ClearNewlyCompletedLines(flagsBefore, flagsAfter);
            }

            // Called on every accepted placement, with false when nothing new was completed.
            bingoCard.ApplyCompletedLinesSign(bingoLineCompleted);

            // A stage clear takes precedence: once the transition starts, the board-full check
            // below is skipped for this move.
            if (bingoLineCompleted && TryCompleteCurrentStage())
                return true;

            // A full board with no stage clear ends the game as a failure.
            if (!_gameEnded && bingoCard.IsBoardFull)
            {
                EndGameBoardFull();
                return true;
            }

            return true;
        }

        /// <summary>
        /// 이번에 완성된 줄 기준으로 현재 스테이지 진행도 증가
        /// </summary>
        private void ApplyStageProgress(
            BingoStageRule rule,
            bool[] beforeFlags,
            bool[] afterFlags,
            int placedTalTypeId,
            int newLineCount)
        {
            if (rule == null || bingoCard == null)
                return;

            // The indices come from the same before/after pair, so they are the same lines counted
            // in newLineCount.
            int[] newLineIndices = bingoCard.GetNewlyCompletedLineIndices(beforeFlags, afterFlags);
            int qualifyingThisMove = 0;

            switch (rule.goalType)
            {
                // Each new line whose tal type passes CountsMatchingTalLine adds one; a move
                // finishing two such lines adds two.
                case BingoStageGoalType.MatchingTalLines:
                    foreach (var lineIndex in newLineIndices)
                    {
                        int lineTalId = bingoCard.GetCompletedLineTalTypeId(lineIndex);
                        if (rule.CountsMatchingTalLine(lineTalId))
                        {
                            _stageProgress.matchingLines++;
                            qualifyingThisMove++;
                        }
                    }
                    break;

                // Every new line counts toward the total and the qualifying count; lines of
                // mustIncludeTalId also count as required lines.
                case BingoStageGoalType.TotalWithRequiredTal:
                    foreach (var lineIndex in newLineIndices)
                    {
                        _stageProgress.totalLines++;
                        qualifyingThisMove++;

                        int lineTalId = bingoCard.GetCompletedLineTalTypeId(lineIndex);
                        if (lineTalId == rule.mustIncludeTalId)
                            _stageProgress.requiredTalLines++;
                    }
                    break;

                // The break credits each line only to the first quota with its tal id, so a
                // repeated talId in perTalQuotas gets nothing at its later slot; the length check
                // keeps a mismatched perTalLines array in bounds.
                case BingoStageGoalType.PerTalLineCounts:
                    if (rule.perTalQuotas != null && _stageProgress.perTalLines != null)
                    {
                        foreach (var lineIndex in newLineIndices)
                        {
                            int lineTalId = bingoCard.GetCompletedLineTalTypeId(lineIndex);
                            for (int q = 0; q < rule.perTalQuotas.Length && q < _stageProgress.perTalLines.Length; q++)
                            {
                                if (rule.perTalQuotas[q].talId != lineTalId)
                                    continue;
                                _stageProgress.perTalLines[q]++;
                                qualifyingThisMove++;
                                break;
                            }
                        }
                    }
                    break;

                // Counted per play, not per line: a joker placement finishing two lines when
                // linesRequiredInOnePlay is 2 adds one play and one qualifying count.
                case BingoStageGoalType.JokerMultiLinePlays:
                    if (TalDef.IsDalongi(placedTalTypeId) && newLineCount >= rule.linesRequiredInOnePlay)
                    {
                        _stageProgress.jokerMultiLinePlays++;
                        qualifyingThisMove++;
                    }
                    break;
            }

            _totalQualifyingBingoCount += qualifyingThisMove;
        }

        private bool TryCompleteCurrentStage()
        {
            var rule = CurrentStageRule;
            if (rule == null || !rule.IsComplete(_stageProgress))
                return false;

            // A clear already in progress is reported as complete without starting a second
            // transition.
            if (_isStageTransitioning)
                return true;

            // StartCoroutine runs CompleteStageAfterDelay up to its first yield immediately, so
            // _isStageTransitioning is already true when NotifyCardPlaced returns.
            _stageTransitionCoroutine = StartCoroutine(CompleteStageAfterDelay());
            return true;
        }

        private IEnumerator CompleteStageAfterDelay()
        {
            _isStageTransitioning = true;
            // A zero or negative delay falls back to one second.
            float delay = stageClearDelay > 0f ? stageClearDelay : 1f;
            yield return new WaitForSeconds(delay);

            // Recorded before the index advances; for example, clearing index 1 stores 2.
            LastClearedStageCount = _currentStageIndex + 1;
            _currentStageIndex++;

            // After the last stage the board is left as it is and the game ends as a success.
            if (_currentStageIndex >= TalDef.StageCount)
            {
                EndGameAllStagesCleared();
            }
            else
            {
                // Progress is reset with the new stage's rule so perTalLines is sized for it, and
                // then board and hand start fresh.
                ResetStageProgressForCurrentStage();
                RefreshStageUi();
                ResetBoardAndHand();
            }

            _isStageTransitioning = false;
            _stageTransitionCoroutine = null;
        }

        private static int CountNewlyCompletedLines(bool[] before, bool[] after)
        {
            // Counts only false-to-true changes; before {T,F,F} and after {T,T,T} gives 2. Missing
            // arrays, or arrays of different lengths, count as no new lines.
            if (before == null || after == null || before.Length != after.Length)
                return 0;
            int count = 0;
            for (int i = 0; i < before.Length; i++)
            {
                if (!before[i] && after[i])
                    count++;
            }
            return count;
        }

        private void DeactivateAllBingoLineSignObjects()
        {
            if (bingoLineSigns == null) return;
            for (int i = 0; i < bingoLineSigns.Length; i++)
            {
                if (bingoLineSigns[i] != null)
                    bingoLineSigns[i].gameObject.SetActive(false);
            }
        }

        private void HideAllBingoLineSigns()
        {
            if (_hideBingoLineSignsCoroutine != null)
            {
                StopCoroutine(_hideBingoLineSignsCoroutine);
                _hideBingoLineSignsCoroutine = null;
            }
            DeactivateAllBingoLineSignObjects();
        }

        private void ShowNewlyCompletedLineSignEffects(bool[] beforeFlags, bool[] afterFlags)
        {
            if (bingoLineSigns == null || bingoLineSigns.Length == 0) return;
            if (beforeFlags == null || afterFlags == null) return;

            // Cancels an earlier auto-hide so it cannot switch off the signs about to be shown
            // before their full duration.
            if (_hideBingoLineSignsCoroutine != null)
            {
                StopCoroutine(_hideBingoLineSignsCoroutine);
                _hideBingoLineSignsCoroutine = null;
            }

            bool anyShown = false;
            for (int lineIndex = 0; lineIndex < BingoCard.LineCount && lineIndex < beforeFlags.Length && lineIndex < afterFlags.Length; lineIndex++)
            {
                if (beforeFlags[lineIndex] || !afterFlags[lineIndex]) continue;

                int signTypeIndex = LineIndexToSignTypeIndex(lineIndex);
                if (signTypeIndex < 0 || signTypeIndex >= bingoLineSigns.Length) continue;

                var sign = bingoLineSigns[signTypeIndex];
                if (sign == null) continue;

                int centerCellIndex = bingoCard.GetCenterCellIndexForLine(lineIndex);
                if (centerCellIndex < 0) continue;

                // Each line type has a single sign object, so when two lines of the same type
                // complete together the sign ends up at the later line's centre cell.
                PlaceBingoLineSignAtCellCenter(sign, centerCellIndex);
                sign.gameObject.SetActive(true);
                anyShown = true;
            }

            // With a duration of zero or less nothing is scheduled, so shown signs stay active
            // until HideAllBingoLineSigns runs in StartGame.
            if (anyShown && bingoLineSignDisplayDuration > 0f)
                _hideBingoLineSignsCoroutine = StartCoroutine(HideBingoLineSignsAfterDelay());
        }

        private IEnumerator HideBingoLineSignsAfterDelay()
        {
            yield return new WaitForSeconds(bingoLineSignDisplayDuration);
            _hideBingoLineSignsCoroutine = null;
            DeactivateAllBingoLineSignObjects();
        }

        private static int LineIndexToSignTypeIndex(int lineIndex)
        {
            // Lines are grouped as Size horizontal lines, then Size vertical ones, then two
            // diagonals, matching the bingoLineSigns order. With a Size of 5, indices 0–4 give 0,
            // 5–9 give 1, 10 gives 2 and anything above gives 3.
            if (lineIndex < BingoCard.Size) return 0;
            if (lineIndex < BingoCard.Size * 2) return 1;
            if (lineIndex == BingoCard.Size * 2) return 2;
            return 3;
        }

        private void PlaceBingoLineSignAtCellCenter(Transform sign, int cellIndex)
        {
            if (sign == null || bingoCard == null) return;
            // The cell's world position is copied, so the sign lands on the cell whatever parent
            // it sits under.
            var cell = bingoCard.GetCellAt(cellIndex);
            if (cell == null) return;
            var cellRect = cell.transform as RectTransform;
            var signRect = sign as RectTransform;
            if (cellRect != null && signRect != null)
            {
                signRect.position = cellRect.position;
                return;
            }
            sign.position = cell.transform.position;
        }

        private void EndGameAllStagesCleared()
        {
            // The _gameEnded guard makes OnGameEnd fire at most once per game, whichever end path
            // runs first.
            if (_gameEnded) return;
            _gameEnded = true;
            _isPlaying = false;
            LastGameSuccess = true;
            LastClearedStageCount = TalDef.StageCount;
            // This total spans all stages of the game, not just the last one.
            LastBingoLineCount = _totalQualifyingBingoCount;
            OnGameEnd?.Invoke(LastClearedStageCount);
        }

        private void EndGameBoardFull()
        {
            if (_gameEnded) return;
            _gameEnded = true;
            _isPlaying = false;
            LastGameSuccess = false;
            LastBingoLineCount = _totalQualifyingBingoCount;
            // LastClearedStageCount keeps the number of stages cleared before the loss; for
            // example, it is 2 if the board fills during stage 3.
            OnGameEnd?.Invoke(LastClearedStageCount);
        }
    }
}
