/*
 * Describes one stage's clear condition as a serializable set of fields for every goal type, with
 * goalType deciding which fields apply and each method switching on it. BingoGamePlay increments
 * the counters in BingoStageProgress, IsComplete compares them with the targets, and the Build
 * methods turn them into the goal line, the mission label and the three-digit counter.
 * ResetProgress must run with the same rule before counting starts, because it sizes perTalLines
 * to perTalQuotas and PerTalLineCounts completion requires the two lengths to match.
 */
using System;
using UnityEngine;

namespace PelveTia.TalnoriBingo
{
    /// <summary>
    /// 한 스테이지(5단계 중 하나)의 클리어 조건
    /// </summary>
    [Serializable]
    public class BingoStageRule
    {
        /// <summary>
        /// Selects which of the field groups below are used; the unused groups keep their defaults.
        /// </summary>
        public BingoStageGoalType goalType;

        [Header("MatchingTalLines")]
        public int[] targetTalTypeIds = Array.Empty<int>();
        public int targetBingoCount = 3;

        [Header("TotalWithRequiredTal")]
        public int mustIncludeTalId = 1;
        public int mustIncludeTalLineCount = 1;
        public int targetTotalBingoCount = 4;

        [Header("PerTalLineCounts")]
        public TalLineQuota[] perTalQuotas = Array.Empty<TalLineQuota>();

        [Header("JokerMultiLinePlays")]
        public int linesRequiredInOnePlay = 2;
        public int targetPlayCount = 3;

        public bool CountsMatchingTalLine(int lineTalTypeId)
        {
            // Negative ids, and ids TalDef does not treat as normal tals, never match even if they
            // are listed in targetTalTypeIds.
            if (lineTalTypeId < 0 || !TalDef.IsNormalTal(lineTalTypeId))
                return false;
            if (targetTalTypeIds == null || targetTalTypeIds.Length == 0)
                return false;

            for (int i = 0; i < targetTalTypeIds.Length; i++)
            {
                if (targetTalTypeIds[i] == lineTalTypeId)
                    return true;
            }
            return false;
        }

        public bool IsComplete(BingoStageProgress progress)
        {
            if (progress == null)
                return false;

            switch (goalType)
            {
                case BingoStageGoalType.MatchingTalLines:
                    return progress.matchingLines >= targetBingoCount;

                case BingoStageGoalType.TotalWithRequiredTal:
                    // Both counts must reach their targets; for example, four lines with none of
                    // mustIncludeTalId is not complete.
                    return progress.totalLines >= targetTotalBingoCount
                           && progress.requiredTalLines >= mustIncludeTalLineCount;

                case BingoStageGoalType.PerTalLineCounts:
                    // An empty quota list counts as never complete rather than as already
                    // complete.
                    if (perTalQuotas == null || perTalQuotas.Length == 0)
                        return false;
                    // Counts are matched to perTalQuotas by index, so a progress array sized for
                    // another rule is treated as incomplete.
                    if (progress.perTalLines == null || progress.perTalLines.Length != perTalQuotas.Length)
                        return false;
                    for (int i = 0; i < perTalQuotas.Length; i++)
                    {
                        if (progress.perTalLines[i] < perTalQuotas[i].lineCount)
                            return false;
                    }
                    return true;

                case BingoStageGoalType.JokerMultiLinePlays:
                    return progress.jokerMultiLinePlays >= targetPlayCount;

                default:
                    return false;
            }
        }

        public void ResetProgress(BingoStageProgress progress)
        {
            if (progress == null)
                return;
            progress.matchingLines = 0;
            progress.totalLines = 0;
            progress.requiredTalLines = 0;
            progress.jokerMultiLinePlays = 0;
            int n = perTalQuotas != null ? perTalQuotas.Length : 0;
            // A fresh zeroed array per reset, with one slot per quota.
            progress.perTalLines = n > 0 ? new int[n] : Array.Empty<int>();
        }

        public string BuildGoalDescription(int stageNumber)
        {
            switch (goalType)
            {
                case BingoStageGoalType.MatchingTalLines:
                    return $"{stageNumber}단계: {JoinTalNames(targetTalTypeIds)} 빙고 {targetBingoCount}줄";

                case BingoStageGoalType.TotalWithRequiredTal:
                    return $"{stageNumber}단계: {TalDef.GetTalName(mustIncludeTalId)} 빙고 {mustIncludeTalLineCount}줄 포함, 총 {targetTotalBingoCount}줄";

                case BingoStageGoalType.PerTalLineCounts:
                    if (perTalQuotas == null || perTalQuotas.Length == 0)
                        return $"{stageNumber}단계";
                    string[] parts = new string[perTalQuotas.Length];
                    for (int i = 0; i < perTalQuotas.Length; i++)
                        parts[i] = $"{TalDef.GetTalName(perTalQuotas[i].talId)} {perTalQuotas[i].lineCount}줄";
                    return $"{stageNumber}단계: {string.Join(", ", parts)}";

                case BingoStageGoalType.JokerMultiLinePlays:
                    return $"{stageNumber}단계: 다롱이 탈 drop 시 한 번에 {linesRequiredInOnePlay}줄 빙고 × {targetPlayCount}회";

                default:
                    return $"{stageNumber}단계";
            }
        }

        /// <summary>미션 목표 옆 (진행도) 표시</summary>
        public string BuildMissionProgressLabel(BingoStageProgress progress)
        {
            switch (goalType)
            {
                case BingoStageGoalType.MatchingTalLines:
                    return FormatSimpleProgress(progress != null ? progress.matchingLines : 0, targetBingoCount);

                case BingoStageGoalType.TotalWithRequiredTal:
                    return FormatTotalWithRequiredTalProgress(progress);

                case BingoStageGoalType.PerTalLineCounts:
                    return FormatPerTalLineProgress(progress);

                case BingoStageGoalType.JokerMultiLinePlays:
                    return FormatSimpleProgress(progress != null ? progress.jokerMultiLinePlays : 0, targetPlayCount);

                default:
                    return string.Empty;
            }
        }

        private static string FormatSimpleProgress(int current, int target)
        {
            // Clamped so overshoot reads as done; for example, 5 lines against a target of 3 shows
            // (3/3).
            current = Mathf.Clamp(current, 0, target);
            return $"({current}/{target})";
        }

        private string FormatTotalWithRequiredTalProgress(BingoStageProgress progress)
        {
            int required = progress != null ? progress.requiredTalLines : 0;
            int total = progress != null ? progress.totalLines : 0;
            required = Mathf.Clamp(required, 0, mustIncludeTalLineCount);
            total = Mathf.Clamp(total, 0, targetTotalBingoCount);
            return $"({TalDef.GetTalName(mustIncludeTalId)} 빙고 {required}/{mustIncludeTalLineCount}, {targetTotalBingoCount}줄 빙고 {total}/{targetTotalBingoCount})";
        }

        private string FormatPerTalLineProgress(BingoStageProgress progress)
        {
            if (perTalQuotas == null || perTalQuotas.Length == 0)
                return "(0/0)";

            string[] parts = new string[perTalQuotas.Length];
            for (int i = 0; i < perTalQuotas.Length; i++)
            {
                // Missing or short progress shows zero for that quota.
                int current = progress?.perTalLines != null && i < progress.perTalLines.Length
                    ? progress.perTalLines[i]
                    : 0;
                current = Mathf.Clamp(current, 0, perTalQuotas[i].lineCount);
                parts[i] = $"{TalDef.GetTalName(perTalQuotas[i].talId)} 빙고 {current}/{perTalQuotas[i].lineCount}";
            }

            return "(" + string.Join(", ", parts) + ")";
        }

        public string BuildProgressText(BingoStageProgress progress)
        {
            if (progress == null)
                return "000";

            switch (goalType)
            {
                case BingoStageGoalType.MatchingTalLines:
                    // D3 pads to three digits and Mathf.Min caps at the target, so 2 of 3 gives
                    // 002 and 5 of 3 gives 003.
                    return $"{Mathf.Min(progress.matchingLines, targetBingoCount):D3}";

                case BingoStageGoalType.TotalWithRequiredTal:
                    // Only the total is shown here; the required-tal count appears only in the
                    // mission label.
                    return $"{Mathf.Min(progress.totalLines, targetTotalBingoCount):D3}";

                case BingoStageGoalType.PerTalLineCounts:
                    if (perTalQuotas == null || perTalQuotas.Length == 0)
                        return "000";

                    int done = 0;
                    int needed = 0;
                    // Each quota contributes at most its own lineCount; quotas of 3 and 3 with
                    // progress 4 and 1 give 3 + 1, shown as 004.
                    for (int i = 0; i < perTalQuotas.Length; i++)
                    {
                        needed += perTalQuotas[i].lineCount;
                        if (progress.perTalLines != null && i < progress.perTalLines.Length)
                            done += Mathf.Min(progress.perTalLines[i], perTalQuotas[i].lineCount);
                    }
                    return $"{Mathf.Min(done, needed):D3}";

                case BingoStageGoalType.JokerMultiLinePlays:
                    return $"{Mathf.Min(progress.jokerMultiLinePlays, targetPlayCount):D3}";

                default:
                    return "000";
            }
        }

        private static string JoinTalNames(int[] ids)
        {
            // Missing ids fall back to a generic label, and several names are joined with the
            // Korean word for "or".
            if (ids == null || ids.Length == 0)
                return "지정 탈";
            if (ids.Length == 1)
                return TalDef.GetTalName(ids[0]);

            string[] names = new string[ids.Length];
            for (int i = 0; i < ids.Length; i++)
                names[i] = TalDef.GetTalName(ids[i]);
            return string.Join(" 또는 ", names);
        }
    }

    /// <summary>
    /// 현재 스테이지에서 누적된 클리어 진행도
    /// </summary>
    public class BingoStageProgress
    {
        /// <summary>
        /// Each goal type uses only its own counters; the others stay zero between resets.
        /// </summary>
        public int matchingLines;
        public int totalLines;
        public int requiredTalLines;
        public int jokerMultiLinePlays;
        public int[] perTalLines = Array.Empty<int>();
    }
}
