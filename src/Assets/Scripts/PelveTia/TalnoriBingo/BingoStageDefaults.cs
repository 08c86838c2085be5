/*
 * Supplies the built-in rule set, one rule per stage with goal types in stage order. BingoGamePlay
 * falls back to it when its inspector stages are missing or too short, and the editor Reset fills
 * it in. Each call returns new rule objects, so changing one set leaves the others untouched.
 */
namespace PelveTia.TalnoriBingo
{
    /// <summary>
    /// 인스펙터 stages 미설정 시 사용하는 기본 5단계 규칙
    /// </summary>
    public static class BingoStageDefaults
    {
        public static BingoStageRule[] Create()
        {
            return new[]
            {
                new BingoStageRule
                {
                    // Each rule sets only the fields its goal type reads; the rest keep
                    // BingoStageRule's defaults and are ignored. The numbers in the id arrays and
                    // quotas are tal type ids resolved through TalDef.
                    goalType = BingoStageGoalType.MatchingTalLines,
                    targetTalTypeIds = new[] { 2, 4 },
                    targetBingoCount = 3
                },
                new BingoStageRule
                {
                    goalType = BingoStageGoalType.MatchingTalLines,
                    targetTalTypeIds = new[] { 0, 3 },
                    targetBingoCount = 3
                },
                new BingoStageRule
                {
                    goalType = BingoStageGoalType.TotalWithRequiredTal,
                    mustIncludeTalId = 1,
                    mustIncludeTalLineCount = 1,
                    targetTotalBingoCount = 4
                },
                new BingoStageRule
                {
                    goalType = BingoStageGoalType.PerTalLineCounts,
                    perTalQuotas = new[]
                    {
                        new TalLineQuota { talId = 5, lineCount = 3 },
                        new TalLineQuota { talId = 6, lineCount = 3 }
                    }
                },
                new BingoStageRule
                {
                    goalType = BingoStageGoalType.JokerMultiLinePlays,
                    linesRequiredInOnePlay = 2,
                    targetPlayCount = 3
                }
            };
        }
    }
}
