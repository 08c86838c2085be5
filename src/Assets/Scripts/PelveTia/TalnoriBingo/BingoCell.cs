/*
 * Stores one board slot's tal type ID and shows its sprite. BingoCard reads TalTypeId, IsFilled
 * and IsDalongi to judge lines, and calls SetTal and Clear to place and remove pieces.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PelveTia.TalnoriBingo
{
    /// <summary>
    /// 빙고판의 한 칸(슬롯).
    /// </summary>
    public class BingoCell : MonoBehaviour
    {
        [Header("UI")]
        [Tooltip("탈/다롱이 스프라이트를 표시할 이미지")]
        public Image talImage;
        [Tooltip("빈 칸일 때 보여줄 배경(선택)")]
        public Image backgroundImage;

        /// <summary>
        /// A cell starts empty. IsFilled counts any non-negative ID as filled, including the joker.
        /// </summary>
        private int _talTypeId = TalDef.EmptyId;   // -1 = 빈 칸, 0~6 = 탈, 7 = 다롱이
        public int TalTypeId => _talTypeId;

        /// <summary>배치된 상태인지(다롱이 포함).</summary>
        public bool IsFilled => _talTypeId >= 0;

        /// <summary>다롱이(조커) 칸이면 true.</summary>
        public bool IsDalongi => _talTypeId == TalDef.Dalongi;

        public void SetTal(int talTypeId, Sprite sprite)
        {
            _talTypeId = talTypeId;
            if (talImage != null)
            {
                // The image shows only for a non-negative ID with a sprite. A null sprite leaves
                // the old sprite assigned but hidden.
                talImage.enabled = (talTypeId >= 0 && sprite != null);
                if (sprite != null)
                    talImage.sprite = sprite;
                // Alpha is reset to full, so a cell faded through SetTalImageAlpha looks opaque
                // again.
                SetTalImageAlpha(1f);
            }
        }

        public void Clear()
        {
            // Hides the image but keeps its sprite and alpha. The next SetTal restores the alpha.
            _talTypeId = TalDef.EmptyId;
            if (talImage != null)
                talImage.enabled = false;
        }

        /// <summary>탈 이미지의 알파값을 설정.</summary>
        public void SetTalImageAlpha(float alpha)
        {
            if (talImage == null) return;
            Color c = talImage.color;
            // Clamp01 keeps alpha between 0 and 1. For example, 1.4 becomes 1 and -0.2 becomes 0.
            talImage.color = new Color(c.r, c.g, c.b, Mathf.Clamp01(alpha));
        }
    }
}
