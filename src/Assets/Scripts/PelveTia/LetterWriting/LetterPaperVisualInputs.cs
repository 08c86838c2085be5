/*
 * Holds one letter paper's own legacy InputFields and its per-paper settings: a body line limit,
 * optional capture-corner transforms, placeholder strings and character limits. Its one method,
 * ApplyPlaceholders, copies each non-empty placeholder string into the matching field's
 * placeholder Text. An empty string leaves that field's scene placeholder unchanged.
 */
namespace PelveTia.LetterWriting
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 각 편지지 루트에 붙여서, 이 편지지만 쓰는 제목/본문/받는이 InputField를 둔다.
    /// 캡처는 letterCaptureLeftTop / letterCaptureRightBottom으로 지정한 영역(비우면 플레이 패널 앵커).
    /// </summary>
    public class LetterPaperVisualInputs : MonoBehaviour
    {
        [Header("이 편지지 전용 입력")]
        public InputField titleInput;
        public InputField bodyInputTop;
        public InputField bodyInputBottom;
        public InputField recipientInput;
        [Header("본문 줄 수")]
        [Tooltip("0이면 비활성화. 양수일 때 상단은 줄 초과분만 잘라 하단으로 포커스, 하단은 잘라내고 경고.")]
        public int bodyMaxAllowedLines = 0;

        [Header("캡처 영역 (선택)")]
        [Tooltip("비우면 LetterWritingGamePlayMultiBody의 leftTopAnchor / rightBottomAnchor 사용")]
        public Transform letterCaptureLeftTop;
        [Tooltip("비우면 LetterWritingGamePlayMultiBody의 앵커 사용")]
        public Transform letterCaptureRightBottom;

        /// <summary>영역별 InputField placeholder 문구 적용 (문구가 비어 있으면 적용하지 않음)</summary>
        public void ApplyPlaceholders()
        {
            // Each of the four fields is checked on its own, so one empty string or null field
            // skips only that field.
            if (!string.IsNullOrEmpty(titlePlaceholderText))
                SetLegacyInputPlaceholder(titleInput, titlePlaceholderText);
            if (!string.IsNullOrEmpty(bodyTopPlaceholderText))
                SetLegacyInputPlaceholder(bodyInputTop, bodyTopPlaceholderText);
            if (!string.IsNullOrEmpty(bodyBottomPlaceholderText))
                SetLegacyInputPlaceholder(bodyInputBottom, bodyBottomPlaceholderText);
            if (!string.IsNullOrEmpty(recipientPlaceholderText))
                SetLegacyInputPlaceholder(recipientInput, recipientPlaceholderText);
        }

        /// <summary>
        /// Writes nothing when the field is null, the text is empty, or the placeholder graphic is
        /// not a legacy Text (for example a TextMeshPro graphic).
        /// </summary>
        private static void SetLegacyInputPlaceholder(InputField field, string text)
        {
            if (field == null || string.IsNullOrEmpty(text)) return;
            // InputField.placeholder는 Graphic(보통 Text).
            if (field.placeholder is Text t) t.text = text;
        }

        /// <summary>
        /// Every default here is non-empty except bodyBottomPlaceholderText, so by default
        /// ApplyPlaceholders leaves the bottom body placeholder untouched.
        /// </summary>
        [Header("입력 Placeholder (비우면 적용 안 함)")]
        [Tooltip("titleInput placeholder 문구")]
        public string titlePlaceholderText = "받는사람을 입력하세요";
        [Tooltip("bodyInputTop placeholder 문구")]
        public string bodyTopPlaceholderText = "편지내용을 입력하세요";
        [Tooltip("bodyInputBottom placeholder 문구")]
        public string bodyBottomPlaceholderText = "";
        [Tooltip("recipientInput placeholder 문구")]
        public string recipientPlaceholderText = "보낸이를 입력하세요";

        /// <summary>
        /// These limits are only stored; nothing in this class reads or enforces them.
        /// </summary>
        [Header("글자 수 제한")]
        [Tooltip("제목 최대 글자 수(한 줄만, 줄바꿈 불가)")]
        public int titleMaxLength = 10;
        [Tooltip("받는이 이름 최대 글자 수")]
        public int recipientMaxLength = 10;
    }
}
