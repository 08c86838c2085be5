/*
 * Runs a letter-writing flow. StartGame resets the state and shows the paper choice buttons. A
 * button click records SelectedPaperIndex and highlights that button's cached selection child.
 * OnClickNextToWriting switches to the writing phase and shows only the matching paper visual.
 * OnClickComplete checks the three inputs, then a coroutine captures a screen rectangle and raises
 * OnLetterComplete. Start installs the input rules: title and recipient reject characters past
 * their limits, and body text is trimmed after each change by a binary search over laid-out line
 * counts. Violations share one alert panel with a short cooldown, and _playing gates the handlers,
 * so StartGame must run first.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;

namespace PelveTia.LetterWriting
{
    /// <summary>
    /// 편지 쓰기 씬의 핵심 MonoBehaviour.
    /// 편지지 선택(1~5) → 편지지 표시 전환 → 입력 → 완료 → 캡처.
    /// </summary>
    public class LetterWritingGamePlay : MonoBehaviour
    {
        /// <summary>
        /// Shown while choosing and hidden by OnClickNextToWriting, the opposite of
        /// paperSelectionPanel.
        /// </summary>
        [Header("편지지 선택")]
        [Tooltip("편지지 선택 버튼들이 들어 있는 패널. [다음으로] 클릭 시 비활성화")]
        public GameObject paperSelectButtonPanel;

        /// <summary>
        /// The index of each button is the paper index used by paperVisualRoots and by the cached
        /// selection-effect objects.
        /// </summary>
        [Tooltip("5개 버튼 순서대로 배열 (인덱스 0~4 = 편지지 종류)")]
        public Button[] paperSelectButtons;

        [Tooltip("선택된 편지지·작성 UI가 보이는 패널. 편지지 고르는 동안은 비활성, [다음으로] 후 활성")]
        public GameObject paperSelectionPanel;

        [Tooltip("각 버튼 하위 선택 효과 오브젝트 경로 (기본: 버튼/Mask/Selected)")]
        public string paperSelectSelectedPath = "Mask/Selected";

        /// <summary>
        /// -1 means nothing is chosen, which turns every selection effect off. StartGame resets it
        /// to -1, and only OnPaperSelectButton sets it to a real index.
        /// </summary>
        public int SelectedPaperIndex { get; private set; } = -1;

        [Header("편지지 표시")]
        [Tooltip("선택한 종류에 맞게 표시할 편지지 루트 오브젝트 5개. 인덱스는 paperSelectButtons와 동일")]
        public GameObject[] paperVisualRoots;

        [Tooltip("작성 단계에서만 켤 입력 영역 루트(선택 사항). 비우면 paperVisualRoots만 토글")]
        public GameObject letterInputRoot;

        [Header("입력 (Legacy InputField)")]
        public InputField titleInput;
        public InputField bodyInput;
        public InputField recipientInput;

        [Tooltip("선택한 편지지 버튼 라벨(TMP)을 \"주제: …\" 형식으로 표시")]
        public TextMeshProUGUI selectedLetterTypeText;

        [Header("글자 수 제한")]
        [Tooltip("제목 최대 글자 수(한 줄만, 줄바꿈 불가)")]
        public int titleMaxLength = 10;

        [Tooltip("받는이 이름 최대 글자 수")]
        public int recipientMaxLength = 10;

        [Header("입력 Placeholder (비우면 적용 안 함)")]
        [Tooltip("titleInput placeholder 문구")]
        public string titlePlaceholderText = "받는사람을 입력하세요";

        [Tooltip("bodyInput placeholder 문구")]
        public string bodyPlaceholderText = "편지내용을 입력하세요";

        [Tooltip("recipientInput placeholder 문구")]
        public string recipientPlaceholderText = "보낸이를 입력하세요";

        [Header("입력 제한 경고")]
        [Tooltip("제목·받는이 글자 수 상한, 본문 줄 수 초과, 작성완료 시 빈 칸 등")]
        public GameObject alertPanel;

        [Tooltip("비우면 alertPanel 하위에서 TextMeshProUGUI 자동 검색")]
        public TextMeshProUGUI alertMessageText;

        /// <summary>
        /// Counts lines as the Text component lays them out, so wrapped lines count as well as
        /// explicit newlines.
        /// </summary>
        [Tooltip("0이면 비활성화. 양수일 때 본문 줄 수가 이 값을 넘으면 초과분을 잘라내고 경고.")]
        public int bodyMaxAllowedLines = 0;

        const string AlertLimitMessage = "더 이상 입력할 수 없어요.";
        const string AlertEmptyFieldsMessage = "제목, 본문, 받는이를 모두 입력해 주세요";
        const string AlertNoTopicSelectedMessage = "주제를 선택하세요";
        /// <summary>
        /// Compared against unscaled time, so the window still passes while timeScale is 0.
        /// </summary>
        const float AlertCooldownSeconds = 0.35f;

        /// <summary>
        /// Starts far in the past so the first alert never falls inside the cooldown.
        /// </summary>
        float _lastAlertTime = -999f;
        /// <summary>
        /// True from StartGame until the capture coroutine finishes. While false, the selection,
        /// next and complete handlers do nothing.
        /// </summary>
        bool _playing;
        /// <summary>본문 줄 초과 처리 중 OnValueChanged 재진입 방지.</summary>
        bool _suppressBodyClamp;
        string _lastBodyLineCheckSnapshotWebgl;
        /// <summary>
        /// Created on first use and reused for every line count, including each step of the binary
        /// search.
        /// </summary>
        TextGenerator _bodyLineCountGenerator;
        /// <summary>
        /// One entry per button index. An entry stays null where the button is missing or the path
        /// is not found under it.
        /// </summary>
        GameObject[] _cachedPaperSelectSelectedObjects;

        /// <summary>
        /// Raised after the capture attempt. LastCapturedLetterTexture may be null at that point if
        /// capture was skipped or failed.
        /// </summary>
        public event Action OnLetterComplete;

        public bool IsLetterWritingPhase { get; private set; }

        /// <summary>
        /// Owned by this component: the next StartGame destroys it unless a caller has taken it
        /// with TakeLastCapturedLetterTexture.
        /// </summary>
        public Texture2D LastCapturedLetterTexture { get; private set; }

        [Tooltip("캡처 영역 왼쪽 위(스크린 기준). rightBottomAnchor 와 쌍으로 지정")]
        [FormerlySerializedAs("lefttopAnchor")]
        public Transform leftTopAnchor;

        [Tooltip("캡처 영역 오른쪽 아래")]
        [FormerlySerializedAs("rightbottomAnchor")]
        public Transform rightBottomAnchor;

        /// <summary>
        /// Blocks a second capture coroutine when complete is clicked again before the current one
        /// reaches end of frame.
        /// </summary>
        bool _letterCompleteCaptureInProgress;

        void Awake()
        {
            if (alertMessageText == null && alertPanel != null)
            {
                // Passing true includes inactive children, so the text is found even though the
                // panel is hidden just below.
                alertMessageText = alertPanel.GetComponentInChildren<TextMeshProUGUI>(true);
            }

            if (alertPanel != null)
            {
                alertPanel.SetActive(false);
            }

            if (!string.IsNullOrEmpty(titlePlaceholderText))
            {
                SetLegacyInputPlaceholder(titleInput, titlePlaceholderText);
            }

            if (!string.IsNullOrEmpty(bodyPlaceholderText))
            {
                SetLegacyInputPlaceholder(bodyInput, bodyPlaceholderText);
            }

            if (!string.IsNullOrEmpty(recipientPlaceholderText))
            {
                SetLegacyInputPlaceholder(recipientInput, recipientPlaceholderText);
            }
        }

        /// <summary>
        /// Only a legacy Text placeholder is changed. Any other graphic, or no placeholder at all,
        /// is left as is.
        /// </summary>
        static void SetLegacyInputPlaceholder(InputField field, string text)
        {
            if (field == null || string.IsNullOrEmpty(text))
            {
                return;
            }

            if (field.placeholder is Text placeholderText)
            {
                placeholderText.text = text;
            }
        }

        void Start()
        {
            // The selection-effect objects are found once here, so buttons or paths changed later
            // are not picked up.
            CachePaperSelectSelectedObjects();
            ApplyCharacterLimits();
            WirePaperButtons();
        }

        void OnDestroy()
        {
            if (bodyInput != null)
            {
                // Detaches the listener that ApplyCharacterLimits added to the body field.
                bodyInput.onValueChanged.RemoveListener(OnBodyTextChanged);
            }
        }

        void CachePaperSelectSelectedObjects()
        {
            if (paperSelectButtons == null || paperSelectButtons.Length == 0)
            {
                _cachedPaperSelectSelectedObjects = null;
                return;
            }

            _cachedPaperSelectSelectedObjects = new GameObject[paperSelectButtons.Length];
            for (int i = 0; i < paperSelectButtons.Length; i++)
            {
                Button btn = paperSelectButtons[i];
                if (btn == null)
                {
                    continue;
                }

                // Transform.Find takes a slash-separated path relative to the button, for example
                // "Mask/Selected".
                Transform t = btn.transform.Find(paperSelectSelectedPath);
                if (t == null)
                {
                    Debug.LogWarning($"[LetterWritingGamePlay] '{paperSelectSelectedPath}' 를 찾을 수 없습니다. 버튼 인덱스 {i}, 오브젝트: {btn.name}", btn);
                    continue;
                }

                _cachedPaperSelectSelectedObjects[i] = t.gameObject;
            }
        }

        void ApplyCharacterLimits()
        {
            if (titleInput != null)
            {
                titleInput.lineType = InputField.LineType.SingleLine;
                // For InputField, a characterLimit of 0 means unlimited, which matches the
                // validator skipping its check when max is 0.
                titleInput.characterLimit = Mathf.Max(0, titleMaxLength);
                titleInput.onValidateInput = OnValidateTitleInput;
            }

            if (bodyInput != null)
            {
                bodyInput.lineType = InputField.LineType.MultiLineNewline;
                // The body has no character cap. Its limit is a line count, enforced after each
                // change by OnBodyTextChanged.
                bodyInput.characterLimit = 0;
                bodyInput.onValueChanged.AddListener(OnBodyTextChanged);
            }

            if (recipientInput != null)
            {
                recipientInput.characterLimit = Mathf.Max(0, recipientMaxLength);
                recipientInput.onValidateInput = OnValidateRecipientInput;
            }
        }

        /// <summary>
        /// In onValidateInput, text is the content before insertion, and returning '\0' drops the
        /// typed character. Newlines are dropped silently, without an alert. Example: with max 10
        /// and 10 characters already present, the 11th character is rejected and the limit alert is
        /// shown.
        /// </summary>
        char OnValidateTitleInput(string text, int charIndex, char addedChar)
        {
            if (addedChar == '\n' || addedChar == '\r')
            {
                return '\0';
            }

            int max = Mathf.Max(0, titleMaxLength);
            if (max > 0 && text.Length >= max)
            {
                ShowCharacterLimitAlert();
                return '\0';
            }

            return addedChar;
        }

        /// <summary>
        /// Same length rule as the title but without the newline filter, so the line type comes
        /// from the field's own settings.
        /// </summary>
        char OnValidateRecipientInput(string text, int charIndex, char addedChar)
        {
            int max = Mathf.Max(0, recipientMaxLength);
            if (max > 0 && text.Length >= max)
            {
                ShowCharacterLimitAlert();
                return '\0';
            }

            return addedChar;
        }

        void ShowAlert(string message, bool bypassCooldown = false)
        {
            // Within 0.35 seconds of the last shown alert, further alerts are dropped unless
            // bypassCooldown is set. Typing past a limit therefore does not re-trigger the panel
            // on every keystroke.
            if (!bypassCooldown && Time.unscaledTime - _lastAlertTime < AlertCooldownSeconds)
            {
                return;
            }

            _lastAlertTime = Time.unscaledTime;
            if (alertMessageText != null)
            {
                alertMessageText.text = message;
            }

            if (alertPanel != null)
            {
                alertPanel.SetActive(true);
            }
        }

        void ShowCharacterLimitAlert()
        {
            ShowAlert(AlertLimitMessage);
        }

        static bool HasEmptyRequiredField(string value)
        {
            // Whitespace-only input counts as empty.
            return string.IsNullOrWhiteSpace(value);
        }

        bool HasAnyEmptyInputForComplete()
        {
            // Because GetTitle returns "" when titleInput is null, a missing title field always
            // blocks completion. A missing body or recipient field is skipped instead.
            if (HasEmptyRequiredField(GetTitle())) return true;
            if (bodyInput != null && HasEmptyRequiredField(bodyInput.text)) return true;
            if (recipientInput != null && HasEmptyRequiredField(recipientInput.text)) return true;
            return false;
        }

        public void CloseAlertPanel()
        {
            if (alertPanel != null)
            {
                alertPanel.SetActive(false);
            }
        }

        void OnBodyTextChanged(string newText)
        {
            CheckBodyLineCountForAlert(newText);
        }

        /// <summary>
        /// Trims the body to the longest prefix that fits bodyMaxAllowedLines and shows the limit
        /// alert. It returns early when the limit is off, the text component is missing, or the
        /// layout has no width yet.
        /// </summary>
        void CheckBodyLineCountForAlert(string newText)
        {
            // Assigning bodyInput.text below raises onValueChanged again, and this flag makes that
            // nested call return at once.
            if (_suppressBodyClamp || bodyInput == null)
            {
                return;
            }

            if (bodyMaxAllowedLines <= 0)
            {
                return;
            }

            Text textComponent = bodyInput.textComponent;
            if (textComponent == null)
            {
                return;
            }

            // A width under 1 means the field has not been laid out, for example while inactive,
            // so any line count would be meaningless.
            float layoutWidth = Mathf.Abs(textComponent.rectTransform.rect.width);
            if (layoutWidth < 1f)
            {
                return;
            }

            // Forces pending layout so the rect width and generation settings reflect the current
            // frame.
            Canvas.ForceUpdateCanvases();

            string incoming = newText ?? string.Empty;
            int lineCount = CountBodyTextLines(incoming, textComponent, layoutWidth);
            if (lineCount <= bodyMaxAllowedLines)
            {
                return;
            }

            // Binary search for the longest fitting prefix. A prefix of length low always fits,
            // since length 0 counts 0 lines, and the answer is never above high. The search relies
            // on line count not shrinking as the prefix grows. Example: length 5 with a limit of 2
            // lines gives mid 3; if it fits, low becomes 3 and mid becomes 4, otherwise high
            // becomes 2.
            int low = 0;
            int high = incoming.Length;
            while (low < high)
            {
                // Rounding up keeps the loop moving when high is low + 1; rounding down would
                // repeat mid equal to low forever.
                int mid = (low + high + 1) / 2;
                string candidate = incoming.Substring(0, mid);
                int candidateLines = CountBodyTextLines(candidate, textComponent, layoutWidth);
                if (candidateLines <= bodyMaxAllowedLines)
                {
                    low = mid;
                }
                else
                {
                    high = mid - 1;
                }
            }

            string clamped = incoming.Substring(0, low);
            _suppressBodyClamp = true;
            bodyInput.text = clamped;
            // The old caret may lie past the new end of the text, so it is pulled back to the
            // clamped length.
            bodyInput.caretPosition = Mathf.Min(bodyInput.caretPosition, clamped.Length);
            _suppressBodyClamp = false;

            ShowCharacterLimitAlert();
        }

        /// <summary>
        /// Lays out str with the body Text component's font and wrapping settings at the given
        /// width and returns the generated line count. Empty or null text counts as 0 lines.
        /// </summary>
        int CountBodyTextLines(string str, Text text, float layoutWidth)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }

            if (_bodyLineCountGenerator == null)
            {
                _bodyLineCountGenerator = new TextGenerator();
            }

            // The width is pinned to the measured rect, so wrapping matches what the field shows
            // on screen.
            TextGenerationSettings settings = text.GetGenerationSettings(new Vector2(layoutWidth, 0f));
            _bodyLineCountGenerator.Populate(str, settings);
            return _bodyLineCountGenerator.lineCount;
        }

        void WirePaperButtons()
        {
            if (paperSelectButtons == null)
            {
                return;
            }

            for (int i = 0; i < paperSelectButtons.Length; i++)
            {
                if (paperSelectButtons[i] == null)
                {
                    continue;
                }

                // Copied so that each listener captures its own index rather than the shared loop
                // variable.
                int idx = i;
                paperSelectButtons[i].onClick.AddListener(() => OnPaperSelectButton(idx));
            }
        }

        /// <summary>
        /// Call this before any other interaction. It opens the selection phase with no paper
        /// chosen, empty inputs, no alert, and the previous capture released.
        /// </summary>
        public void StartGame()
        {
            _playing = true;
            IsLetterWritingPhase = false;
            SelectedPaperIndex = -1;

            // Destroys the previous capture unless a caller already took it with
            // TakeLastCapturedLetterTexture.
            ReleaseLastCapturedLetterTexture();
            CloseAlertPanel();
            ClearInputs();
            ClearSelectedLetterTypeText();
            ShowSelectionHidePapers();
            RefreshSelectionActiveImages();
        }

        void ReleaseLastCapturedLetterTexture()
        {
            if (LastCapturedLetterTexture != null)
            {
                UnityEngine.Object.Destroy(LastCapturedLetterTexture);
                LastCapturedLetterTexture = null;
            }
        }

        void ClearInputs()
        {
            if (titleInput != null)
            {
                titleInput.text = "";
            }

            if (bodyInput != null)
            {
                // Guarded like the clamp so that clearing never runs a line check.
                _suppressBodyClamp = true;
                bodyInput.text = "";
                _suppressBodyClamp = false;
            }

            _lastBodyLineCheckSnapshotWebgl = null;

            if (recipientInput != null)
            {
                recipientInput.text = "";
            }
        }

        void ShowSelectionHidePapers()
        {
            if (paperSelectionPanel != null)
            {
                paperSelectionPanel.SetActive(false);
            }

            if (paperSelectButtonPanel != null)
            {
                paperSelectButtonPanel.SetActive(true);
            }

            if (letterInputRoot != null)
            {
                letterInputRoot.SetActive(false);
            }

            if (paperVisualRoots != null)
            {
                for (int i = 0; i < paperVisualRoots.Length; i++)
                {
                    if (paperVisualRoots[i] != null)
                    {
                        paperVisualRoots[i].SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Ignored before StartGame and once writing has begun, so the paper choice is fixed after
        /// OnClickNextToWriting.
        /// </summary>
        void OnPaperSelectButton(int index)
        {
            if (!_playing || IsLetterWritingPhase)
            {
                return;
            }

            // Checked only against the buttons array. Whether a matching paper visual exists is
            // checked later, in OnClickNextToWriting.
            if (paperSelectButtons == null || index < 0 || index >= paperSelectButtons.Length)
            {
                return;
            }

            SelectedPaperIndex = index;
            RefreshSelectionActiveImages();
            RefreshSelectedLetterTypeText(index);
        }

        void ClearSelectedLetterTypeText()
        {
            if (selectedLetterTypeText != null)
            {
                selectedLetterTypeText.text = "";
            }
        }

        /// <summary>
        /// Copies the trimmed text of the button's first TextMeshProUGUI child, found even if
        /// inactive. A bad index, a missing button or a blank label clears the text.
        /// </summary>
        void RefreshSelectedLetterTypeText(int buttonIndex)
        {
            if (selectedLetterTypeText == null)
            {
                return;
            }

            if (paperSelectButtons == null || buttonIndex < 0 || buttonIndex >= paperSelectButtons.Length)
            {
                selectedLetterTypeText.text = "";
                return;
            }

            Button b = paperSelectButtons[buttonIndex];
            if (b == null)
            {
                selectedLetterTypeText.text = "";
                return;
            }

            TextMeshProUGUI label = b.GetComponentInChildren<TextMeshProUGUI>(true);
            string body = label != null && label.text != null ? label.text.Trim() : "";
            if (string.IsNullOrEmpty(body))
            {
                selectedLetterTypeText.text = "";
                return;
            }

            selectedLetterTypeText.text = body;
        }

        /// <summary>
        /// Turns on only the effect at SelectedPaperIndex, or none when it is -1.
        /// </summary>
        void RefreshSelectionActiveImages()
        {
            if (_cachedPaperSelectSelectedObjects == null)
            {
                return;
            }

            for (int i = 0; i < _cachedPaperSelectSelectedObjects.Length; i++)
            {
                if (_cachedPaperSelectSelectedObjects[i] == null)
                {
                    continue;
                }

                bool isOn = SelectedPaperIndex >= 0 && i == SelectedPaperIndex;
                _cachedPaperSelectSelectedObjects[i].SetActive(isOn);
            }
        }

        /// <summary>
        /// Moves from selection to writing. With no choice, it shows an alert that ignores the
        /// cooldown, so the alert appears even right after another one. With no paper visual for
        /// the chosen index, it stays in the selection phase without any message.
        /// </summary>
        public void OnClickNextToWriting()
        {
            if (!_playing || IsLetterWritingPhase)
            {
                return;
            }

            if (SelectedPaperIndex < 0)
            {
                ShowAlert(AlertNoTopicSelectedMessage, bypassCooldown: true);
                return;
            }

            if (paperVisualRoots == null || SelectedPaperIndex >= paperVisualRoots.Length)
            {
                return;
            }

            IsLetterWritingPhase = true;
            RefreshSelectedLetterTypeText(SelectedPaperIndex);

            if (paperSelectButtonPanel != null)
            {
                paperSelectButtonPanel.SetActive(false);
            }

            if (paperSelectionPanel != null)
            {
                paperSelectionPanel.SetActive(true);
            }

            for (int i = 0; i < paperVisualRoots.Length; i++)
            {
                if (paperVisualRoots[i] != null)
                {
                    paperVisualRoots[i].SetActive(i == SelectedPaperIndex);
                }
            }

            if (letterInputRoot != null)
            {
                letterInputRoot.SetActive(true);
            }
        }

        public string GetTitle()
        {
            return titleInput != null ? titleInput.text : "";
        }

        public string GetBody()
        {
            return bodyInput != null ? bodyInput.text : "";
        }

        public string GetRecipientName()
        {
            return recipientInput != null ? recipientInput.text : "";
        }

        /// <summary>
        /// Gated by _playing and the in-progress flag. Empty or whitespace fields show an alert
        /// that ignores the cooldown; otherwise the capture coroutine starts.
        /// </summary>
        public void OnClickComplete()
        {
            if (!_playing || _letterCompleteCaptureInProgress)
            {
                return;
            }

            if (HasAnyEmptyInputForComplete())
            {
                ShowAlert(AlertEmptyFieldsMessage, bypassCooldown: true);
                return;
            }

            StartCoroutine(CaptureLetterAndCompleteCoroutine());
        }

        /// <summary>
        /// Waits for end of frame so that ReadPixels reads the fully rendered screen, then forces
        /// canvas layout before capturing.
        /// </summary>
        IEnumerator CaptureLetterAndCompleteCoroutine()
        {
            _letterCompleteCaptureInProgress = true;

            yield return new WaitForEndOfFrame();
            Canvas.ForceUpdateCanvases();

            Texture2D tex = null;
            // Without both anchors nothing is captured, but completion still proceeds with a null
            // texture.
            if (leftTopAnchor != null && rightBottomAnchor != null)
            {
                tex = CaptureFromAnchors();
            }

            LastCapturedLetterTexture = tex;
            // Ends the session, so every handler is ignored until StartGame is called again.
            _playing = false;
            _letterCompleteCaptureInProgress = false;
            OnLetterComplete?.Invoke();
        }

        /// <summary>
        /// Hands ownership of the texture to the caller and clears the property, so a later
        /// StartGame will not destroy it.
        /// </summary>
        public Texture2D TakeLastCapturedLetterTexture()
        {
            Texture2D t = LastCapturedLetterTexture;
            LastCapturedLetterTexture = null;
            return t;
        }

        /// <summary>
        /// Projects both anchors to screen space and takes their bounding box, so the anchors may
        /// be given in either order. Example: p1 (100,500) and p2 (400,200) give x 100–400 and y
        /// 200–500, with screen y pointing up.
        /// </summary>
        Texture2D CaptureFromAnchors()
        {
            var cam = GetCameraForScreenPoint(leftTopAnchor.GetComponentInParent<Canvas>());
            Vector2 p1 = RectTransformUtility.WorldToScreenPoint(cam, leftTopAnchor.position);
            Vector2 p2 = RectTransformUtility.WorldToScreenPoint(cam, rightBottomAnchor.position);
            float minX = Mathf.Min(p1.x, p2.x);
            float maxX = Mathf.Max(p1.x, p2.x);
            float minY = Mathf.Min(p1.y, p2.y);
            float maxY = Mathf.Max(p1.y, p2.y);
            return CaptureScreenRectToTexture2D(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Captures the screen bounding box of a RectTransform's four projected world corners,
        /// using the same screen-rect capture as the anchor path.
        /// </summary>
        static Texture2D CaptureUIRectToTexture2D(RectTransform rectTransform)
        {
            if (rectTransform == null)
            {
                return null;
            }

            var cam = GetCameraForScreenPoint(rectTransform.GetComponentInParent<Canvas>());
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                Vector2 sp = RectTransformUtility.WorldToScreenPoint(cam, corners[i]);
                minX = Mathf.Min(minX, sp.x);
                minY = Mathf.Min(minY, sp.y);
                maxX = Mathf.Max(maxX, sp.x);
                maxY = Mathf.Max(maxY, sp.y);
            }

            return CaptureScreenRectToTexture2D(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Returns the camera RectTransformUtility.WorldToScreenPoint needs. A Screen Space Overlay
        /// canvas, or one with no camera set, gives null, which that call treats as positions
        /// already in screen space. With no canvas at all, it falls back to Camera.main.
        /// </summary>
        static Camera GetCameraForScreenPoint(Canvas canvas)
        {
            if (canvas != null)
            {
                if (canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera != null)
                {
                    return canvas.worldCamera;
                }

                if (canvas.renderMode == RenderMode.WorldSpace && canvas.worldCamera != null)
                {
                    return canvas.worldCamera;
                }

                return null;
            }

            return Camera.main;
        }

        /// <summary>
        /// Clamps the rectangle to the screen and returns null when nothing remains, then reads
        /// those pixels into a new texture.
        /// </summary>
        static Texture2D CaptureScreenRectToTexture2D(float minX, float minY, float maxX, float maxY)
        {
            float screenW = Screen.width;
            float screenH = Screen.height;
            minX = Mathf.Clamp(minX, 0f, screenW);
            maxX = Mathf.Clamp(maxX, 0f, screenW);
            minY = Mathf.Clamp(minY, 0f, screenH);
            maxY = Mathf.Clamp(maxY, 0f, screenH);

            if (maxX <= minX || maxY <= minY)
            {
                return null;
            }

            // Rounded, so a rectangle that is not pixel-aligned may read one pixel more or less
            // than its exact span.
            int w = Mathf.RoundToInt(maxX - minX);
            int h = Mathf.RoundToInt(maxY - minY);
            if (w <= 0 || h <= 0)
            {
                return null;
            }

            // When the read is too large for the device, the read rectangle is shrunk around its
            // centre rather than scaled down, so the edges are cropped. Example: w 20000, h 10000
            // and max 16384 give scale min(0.8192, 1.6384) = 0.8192, so the read is 16384 by 8192.
            int maxTexSize = SystemInfo.maxTextureSize;
            if (w > maxTexSize || h > maxTexSize)
            {
                float scale = Mathf.Min(maxTexSize / (float)w, maxTexSize / (float)h);
                w = Mathf.Max(1, Mathf.RoundToInt(w * scale));
                h = Mathf.Max(1, Mathf.RoundToInt(h * scale));
                float cx = (minX + maxX) * 0.5f;
                float cy = (minY + maxY) * 0.5f;
                minX = cx - w * 0.5f;
                minY = cy - h * 0.5f;
                // Keeps the recentred rectangle inside the screen. If it is wider than the screen,
                // minX is pinned to 0.
                minX = Mathf.Clamp(minX, 0f, Mathf.Max(0f, screenW - w));
                minY = Mathf.Clamp(minY, 0f, Mathf.Max(0f, screenH - h));
            }

            // A final cap, in case rounding after scaling left a side above the limit.
            w = Mathf.Min(w, maxTexSize);
            h = Mathf.Min(h, maxTexSize);

            try
            {
                // RGB24 has no alpha channel and no mipmaps. ReadPixels copies from the active
                // render target, which is the screen here because this runs at end of frame.
                var tex = new Texture2D(w, h, TextureFormat.RGB24, false);
                var rect = new Rect(minX, minY, w, h);
                tex.ReadPixels(rect, 0, 0);
                tex.Apply(updateMipmaps: false, makeNoLongerReadable: false);
                return tex;
            }
            catch (Exception e)
            {
                // A failed read is only logged. The caller gets null and the letter still
                // completes.
                Debug.LogWarning("[LetterWritingGamePlay] UI 캡처 실패: " + e.Message);
                return null;
            }
        }
    }
}
