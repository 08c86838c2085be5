using TMPro;
using UnityEngine;

namespace PelveTia.TalnoriBingo
{
    /// <summary>
    /// 미션 목표 컨테이너의 각 스테이지 항목에 붙이는 목표 표시(TMP).
    /// </summary>
    [DisallowMultipleComponent]
    public class BingoStageGoalSign : MonoBehaviour
    {
        [Tooltip("미션 목표·진행도 표시. 비어 있으면 자식에서 TMP를 찾습니다.")]
        public TextMeshProUGUI goalText;

        /// <summary>
        /// Stays -1 until Initialize is called.
        /// </summary>
        public int StageIndex { get; private set; } = -1;

        public void Initialize(int stageIndex)
        {
            StageIndex = stageIndex;
            // Inactive children are searched too, so a TMP on a hidden child is still found.
            if (goalText == null)
                goalText = GetComponentInChildren<TextMeshProUGUI>(true);
        }

        /// <param name="progress">현재 활성 스테이지일 때만 넘기면 진행도 표시, 아니면 null</param>
        public void Refresh(BingoStageRule rule, BingoStageProgress progress)
        {
            // Without a text target, Refresh does nothing.
            if (goalText == null)
                return;

            goalText.text = rule != null
                ? rule.BuildMissionProgressLabel(progress)
                : string.Empty;
        }
    }
}
