/*
 * Defines bingo stage goal kinds with fixed integer values, and a serializable quota that pairs a
 * talId with a required line count of at least one.
 */
using System;
using UnityEngine;

namespace PelveTia.TalnoriBingo
{
    public enum BingoStageGoalType
    {
        MatchingTalLines = 0,
        TotalWithRequiredTal = 1,
        PerTalLineCounts = 2,
        JokerMultiLinePlays = 3,
    }

    [Serializable]
    public struct TalLineQuota
    {
        [Tooltip("일반 탈 ID (0~6)")] public int talId;
        [Min(1)] public int lineCount;
    }
}
