/*
 * Runs a two-step letter screen: the player picks a paper button, presses next to reveal only the
 * matching paper root, then fills title, recipient and a two-part body. Completing captures the
 * letter's screen area into a texture and raises OnLetterComplete. StartGame must run first, since
 * every handler checks _playing. The chosen paper's LetterPaperVisualInputs is held in
 * _boundPaperVisual, and all field accessors read through it. Body edits are measured by rendered
 * line count: overflow in the top field is cut and focus moves down, while overflow in the bottom
 * field is cut with an alert.
 */
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace PelveTia.LetterWriting
{
    /// <summary>
    /// 편지지 5종 구조(본문 상단·하단 + 받는이).
    /// ① 종류 선택 ② 공통(선택한 편지지)에서 작성
    /// </summary>
    public class LetterWritingGamePlayMultiBody : MonoBehaviour
    {
        /// <summary>
        /// Raised once the completion coroutine has stored the capture, which may be null, and
        /// cleared _playing; subscribers can then read the texts and take the texture.
        /// </summary>
        public event Action OnLetterComplete;

        [Header("편지지 선택")]
        [Tooltip("편지지 선택 버튼들이 들어 있는 패널. [다음으로] 클릭 시 비활성화")]
        public GameObject paperSelectButtonPanel;
        [Tooltip("5개 버튼 순서대로 배열 (인덱스 0~4 = 편지지 종류)")]
        public Button[] paperSelectButtons;
        [Tooltip("각 버튼 하위 선택 효과 오브젝트 경로 (기본: 버튼/Mask/Selected)")]
        public string paperSelectSelectedPath = "Mask/Selected";
        [Tooltip("선택된 편지지·작성 UI가 보이는 패널. 편지지 고르는 동안은 비활성, [다음으로] 후 활성")]
        public GameObject paperSelectionPanel;

        [Header("편지지 표시")]
        [Tooltip("선택한 종류에 맞게 표시할 편지지 루트 오브젝트 5개. 인덱스는 paperSelectButtons와 동일. 각 루트에 LetterPaperVisualInputs 권장")]
        public GameObject[] paperVisualRoots;

        /// <summary>
        /// The paper whose fields are read and listened to. It is null outside the writing phase,
        /// and also when the chosen root lacks either body field.
        /// </summary>
        private LetterPaperVisualInputs _boundPaperVisual;
        /// <summary>
        /// Kept separately so the listeners can be removed from the exact fields they were added
        /// to, even after _boundPaperVisual changes.
        /// </summary>
        private InputField _bodyTopListenerTarget;
        private InputField _bodyBottomListenerTarget;

        [Tooltip("선택한 편지지 버튼 라벨(TMP)을 \"주제: …\" 형식으로 표시")]
        public TextMeshProUGUI selectedLetterTypeText;

        [Header("입력 제한 경고")]
        [Tooltip("제목·받는이 글자 수 상한, 본문 줄 수 초과, 작성완료 시 빈 칸 등")]
        public GameObject alertPanel;
        [Tooltip("비우면 alertPanel 하위에서 TextMeshProUGUI 자동 검색")]
        public TextMeshProUGUI alertMessageText;

        /// <summary>multi-paper: selected paper panel & writing phase active.</summary>
        public bool IsLetterWritingPhase { get; private set; }

        /// <summary>-1 = not chosen.</summary>
        public int SelectedPaperIndex { get; private set; } = -1;

        /// <summary>
        /// Set by StartGame and cleared when completion finishes. Every button handler and Update
        /// return early while it is false.
        /// </summary>
        private bool _playing;

        /// <summary>
        /// Raised while this code itself writes into the body fields or moves focus, so the
        /// onValueChanged handlers and the Update check skip their work instead of reacting to
        /// their own changes.
        /// </summary>
        private bool _suppressBodyClamp;

        private string _lastBodyTopLineCheckSnapshotWebgl;
        private string _lastBodyBottomLineCheckSnapshotWebgl;
        /// <summary>
        /// Created lazily and reused for every measurement, because the binary search below can
        /// measure many prefixes on a single keystroke.
        /// </summary>
        private TextGenerator _bodyLineCountGenerator;

        /// <summary>
        /// Holds one highlight object per paper button, at the same indices. A slot stays null
        /// where the button or the path is missing.
        /// </summary>
        private GameObject[] _cachedPaperSelectSelectedObjects;

        private const string AlertLimitMessage = "더 이상 입력할 수 없어요.";
        private const string AlertEmptyFieldsMessage = "받는 사람, 본문, 보낸이를\n모두 입력해 주세요";
        private const string AlertNoTopicSelectedMessage = "주제를 선택하세요";
        /// <summary>
        /// An alert from typing that comes within 0.35 s of the previous one is dropped, so a held
        /// key does not re-show the panel every frame.
        /// </summary>
        private const float AlertCooldownSeconds = 0.35f;
        /// <summary>
        /// Starts far in the past so the first alert always passes the cooldown check.
        /// </summary>
        private float _lastAlertTime = -999f;

        [Tooltip("캡처 영역 왼쪽 위(스크린 기준). rightBottomAnchor 와 쌍으로 지정")]
        [FormerlySerializedAs("lefttopAnchor")]
        public Transform leftTopAnchor;

        [Tooltip("캡처 영역 오른쪽 아래")]
        [FormerlySerializedAs("rightbottomAnchor")]
        public Transform rightBottomAnchor;

        /// <summary>Last successful UI-rect capture after Complete (one-shot).</summary>
        public Texture2D LastCapturedLetterTexture { get; private set; }

        /// <summary>
        /// Stops a second Complete click from starting another capture while the first is still
        /// waiting for the end of the frame.
        /// </summary>
        private bool _letterCompleteCaptureInProgress;

        private InputField ActiveTitleInput => _boundPaperVisual != null ? _boundPaperVisual.titleInput : null;

        private InputField ActiveRecipientInput => _boundPaperVisual != null ? _boundPaperVisual.recipientInput : null;

        /// <summary>선택된 편지지의 본문 상단 필드 (입력 잠금/플로우 기준).</summary>
        private InputField BodyInputTop => _boundPaperVisual != null ? _boundPaperVisual.bodyInputTop : null;

        /// <summary>선택된 편지지의 본문 하단 필드.</summary>
        private InputField BodyInputBottom => _boundPaperVisual != null ? _boundPaperVisual.bodyInputBottom : null;

        /// <summary>
        /// Returns 0 when no paper is bound. Both line checks treat 0 or less as no limit and
        /// return early.
        /// </summary>
        private int ActiveBodyMaxAllowedLines
        {
            get
            {
                if (_boundPaperVisual == null)
                {
                    return 0;
                }

                return _boundPaperVisual.bodyMaxAllowedLines;
            }
        }

        /// <summary>
        /// Skips null roots and roots without LetterPaperVisualInputs, so every per-paper helper
        /// tolerates partly filled arrays.
        /// </summary>
        private void ForEachLetterPaperVisual(Action<LetterPaperVisualInputs> action)
        {
            if (paperVisualRoots == null || action == null)
            {
                return;
            }

            for (int i = 0; i < paperVisualRoots.Length; i++)
            {
                GameObject go = paperVisualRoots[i];
                if (go == null)
                {
                    continue;
                }

                LetterPaperVisualInputs paper = go.GetComponent<LetterPaperVisualInputs>();
                if (paper != null)
                {
                    action(paper);
                }
            }
        }

        private void ApplyPlaceholdersToAllPapers()
        {
            ForEachLetterPaperVisual(p => p.ApplyPlaceholders());
        }

        private void ApplyStaticInputConfigToAllLetterPapers()
        {
            // Configures every paper, not just the chosen one, so any paper shown later already
            // has its limits and validators.
            ForEachLetterPaperVisual(p =>
            {
                ApplyTitleStaticConfig(p);
                ApplyRecipientStaticConfig(p);
                ApplyBodyFieldStatic(p.bodyInputTop);
                ApplyBodyFieldStatic(p.bodyInputBottom);
            });
        }

        private void ApplyTitleStaticConfig(LetterPaperVisualInputs paper)
        {
            if (paper == null)
            {
                return;
            }

            InputField f = paper.titleInput;
            if (f == null)
            {
                return;
            }

            // Negative inspector values become 0. A limit of 0 is unlimited for InputField's
            // characterLimit, and the validator also skips its length check.
            int max = Mathf.Max(0, paper.titleMaxLength);
            f.lineType = InputField.LineType.SingleLine;
            f.characterLimit = max;
            // max is captured per paper, so each title keeps its own limit. The validator runs for
            // each typed character, and returning '\0' rejects that character.
            f.onValidateInput = (text, charIndex, addedChar) => OnValidateTitleInput(text, charIndex, addedChar, max);
        }

        private void ApplyRecipientStaticConfig(LetterPaperVisualInputs paper)
        {
            if (paper == null)
            {
                return;
            }

            InputField f = paper.recipientInput;
            if (f == null)
            {
                return;
            }

            // Uses the same clamping as the title: negative values become 0, which means no limit.
            int max = Mathf.Max(0, paper.recipientMaxLength);
            f.characterLimit = max;
            // Unlike the title, the line type is left as set in the scene, so newlines are not
            // filtered here.
            f.onValidateInput = (text, charIndex, addedChar) => OnValidateRecipientInput(text, charIndex, addedChar, max);
        }

        private static void ApplyBodyFieldStatic(InputField f)
        {
            if (f == null)
            {
                return;
            }

            f.lineType = InputField.LineType.MultiLineNewline;
            // Body length is governed by rendered line count rather than characters, so the
            // character limit is switched off.
            f.characterLimit = 0;
        }

        private void UnbindBodyListeners()
        {
            if (_bodyTopListenerTarget != null)
            {
                _bodyTopListenerTarget.onValueChanged.RemoveListener(OnBodyTopTextChanged);
                _bodyTopListenerTarget = null;
            }

            if (_bodyBottomListenerTarget != null)
            {
                _bodyBottomListenerTarget.onValueChanged.RemoveListener(OnBodyBottomTextChanged);
                _bodyBottomListenerTarget = null;
            }

            // Clearing the binding makes every Active and BodyInput accessor return null, so the
            // getters return empty strings until a paper is bound again.
            _boundPaperVisual = null;
        }

        private void BindActivePaperInputListeners(int paperIndex)
        {
            // Removing the old listeners first keeps exactly one pair of body fields wired at a
            // time.
            UnbindBodyListeners();

            GameObject root = paperVisualRoots != null && paperIndex >= 0 && paperIndex < paperVisualRoots.Length
                ? paperVisualRoots[paperIndex]
                : null;

            _boundPaperVisual = root != null ? root.GetComponent<LetterPaperVisualInputs>() : null;

            InputField bodyTop = BodyInputTop;
            InputField bodyBottom = BodyInputBottom;
            // Both body fields are required. Without them the whole binding is dropped, so that
            // paper's title and recipient are not read either.
            if (bodyTop == null || bodyBottom == null)
            {
                Debug.LogWarning(
                    "[LetterWritingGamePlayMultiBody] 본문 InputField가 없습니다. 해당 paperVisualRoot의 LetterPaperVisualInputs를 확인하세요. index="
                    + paperIndex,
                    this);
                _boundPaperVisual = null;
                return;
            }

            ConfigureBodyInput(bodyTop, OnBodyTopTextChanged);
            ConfigureBodyInput(bodyBottom, OnBodyBottomTextChanged);
            _bodyTopListenerTarget = bodyTop;
            _bodyBottomListenerTarget = bodyBottom;
        }

        private void ClearAllPaperVisualTexts()
        {
            ForEachLetterPaperVisual(p =>
            {
                if (p.titleInput != null)
                {
                    p.titleInput.text = "";
                }

                if (p.bodyInputTop != null)
                {
                    p.bodyInputTop.text = "";
                }

                if (p.bodyInputBottom != null)
                {
                    p.bodyInputBottom.text = "";
                }

                if (p.recipientInput != null)
                {
                    p.recipientInput.text = "";
                }
            });
        }

        private void Awake()
        {
            // Searches inactive children too, because the alert panel is hidden right after.
            if (alertMessageText == null && alertPanel != null)
            {
                alertMessageText = alertPanel.GetComponentInChildren<TextMeshProUGUI>(true);
            }

            if (alertPanel != null)
            {
                alertPanel.SetActive(false);
            }

            // Runs in Awake, so placeholders are set on every paper before any Start or StartGame
            // call.
            ApplyPlaceholdersToAllPapers();
        }

        private void Start()
        {
            // Start runs after every Awake, so the buttons and paper components are initialized
            // before they are cached and wired.
            CachePaperSelectSelectedObjects();
            ApplyStaticInputConfigToAllLetterPapers();
            WirePaperButtons();
        }

        private void OnDestroy()
        {
            // Removes the listeners from the bound fields so those fields do not call into a
            // destroyed component.
            UnbindBodyListeners();
        }

        private void CachePaperSelectSelectedObjects()
        {
            if (paperSelectButtons == null || paperSelectButtons.Length == 0)
            {
                _cachedPaperSelectSelectedObjects = null;
                return;
            }

            _cachedPaperSelectSelectedObjects = new GameObject[paperSelectButtons.Length];

            for (int i = 0; i < paperSelectButtons.Length; i++)
            {
                Button b = paperSelectButtons[i];
                if (b == null)
                {
                    continue;
                }

                // Transform.Find resolves a slash-separated path relative to the button:
                // "Mask/Selected" is the Selected child of the button's Mask child.
                Transform t = b.transform.Find(paperSelectSelectedPath);
                if (t == null)
                {
                    Debug.LogWarning(
                        $"[LetterWritingGamePlayMultiBody] '{paperSelectSelectedPath}' 를 찾을 수 없습니다. 버튼 인덱스 {i}, 오브젝트: {b.name}",
                        b);
                    continue;
                }

                _cachedPaperSelectSelectedObjects[i] = t.gameObject;
            }
        }

        private static void ConfigureBodyInput(InputField field, UnityEngine.Events.UnityAction<string> listener)
        {
            if (field == null)
            {
                return;
            }

            field.lineType = InputField.LineType.MultiLineNewline;
            field.characterLimit = 0;
            field.onValueChanged.AddListener(listener);
        }

        private char OnValidateTitleInput(string text, int charIndex, char addedChar, int max)
        {
            // Enter and pasted line breaks are rejected first, so the title stays on one line.
            if (addedChar == '\r' || addedChar == '\n')
            {
                return '\0';
            }

            // Example with max 10: when 10 characters are already present, the 11th is rejected
            // and the limit alert is shown.
            if (max > 0 && text.Length >= max)
            {
                ShowCharacterLimitAlert();
                return '\0';
            }

            return addedChar;
        }

        private char OnValidateRecipientInput(string text, int charIndex, char addedChar, int max)
        {
            // Same length rule as the title, but without the newline filter.
            if (max > 0 && text.Length >= max)
            {
                ShowCharacterLimitAlert();
                return '\0';
            }

            return addedChar;
        }

        private void ShowAlert(string message, bool bypassCooldown = false)
        {
            // Unscaled time keeps the cooldown working while timeScale is 0.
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

        private void ShowCharacterLimitAlert()
        {
            ShowAlert(AlertLimitMessage, bypassCooldown: false);
        }

        private static bool HasEmptyRequiredField(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Title and body are always required. The recipient is checked only when the bound paper
        /// has a recipient field. With no paper bound, the title reads empty, so this returns true.
        /// </summary>
        private bool HasAnyEmptyInputForComplete()
        {
            if (HasEmptyRequiredField(GetTitle()))
            {
                return true;
            }

            if (HasEmptyRequiredField(GetBody()))
            {
                return true;
            }

            if (ActiveRecipientInput != null && HasEmptyRequiredField(ActiveRecipientInput.text))
            {
                return true;
            }

            return false;
        }

        /// <summary>Closes the alert panel.</summary>
        public void CloseAlertPanel()
        {
            if (alertPanel != null)
            {
                alertPanel.SetActive(false);
            }
        }

        void OnBodyTopTextChanged(string newText)
        {
            CheckBodyTopLineCountAndFlowToBottom(newText);
        }

        void OnBodyBottomTextChanged(string newText)
        {
            // The bottom field has nowhere further to spill into, so overflow there is cut and an
            // alert is shown.
            CheckBodyLineCountForAlert(BodyInputBottom, newText, ref _lastBodyBottomLineCheckSnapshotWebgl);
        }

        /// <summary>
        /// Backspace on an already empty field changes no text and raises no onValueChanged, so
        /// that case is polled here instead.
        /// </summary>
        private void Update()
        {
            if (_suppressBodyClamp)
            {
                return;
            }

            if (!_playing || !IsLetterWritingPhase)
            {
                return;
            }

            TryFocusBodyTopWhenBackspaceOnEmptyBottom();
        }

        /// <summary>본문 하단이 비어 있고 caret이 0일 때 Backspace → 상단 끝으로 포커스.</summary>
        private void TryFocusBodyTopWhenBackspaceOnEmptyBottom()
        {
            if (BodyInputTop == null || BodyInputBottom == null)
            {
                return;
            }

            if (!BodyInputBottom.isFocused)
            {
                return;
            }

            if (!string.IsNullOrEmpty(BodyInputBottom.text ?? string.Empty))
            {
                return;
            }

            // Only a Backspace pressed with the caret at the very start of an empty bottom field
            // moves focus back up.
            if (BodyInputBottom.caretPosition != 0)
            {
                return;
            }

            if (!Input.GetKeyDown(KeyCode.Backspace))
            {
                return;
            }

            FocusBodyTopAtEnd();
        }

        /// <summary>
        /// Deactivating the bottom field and clearing the EventSystem selection before activating
        /// the top field keeps both from being focused at once. Setting the caret and calling
        /// MoveTextEnd put the cursor after the top field's last character.
        /// </summary>
        private void FocusBodyTopAtEnd()
        {
            // The flag is held across the focus switch so the value handlers and Update ignore any
            // events raised meanwhile.
            _suppressBodyClamp = true;

            if (BodyInputBottom != null && BodyInputBottom.isFocused)
            {
                BodyInputBottom.DeactivateInputField();
            }

            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }

            if (BodyInputTop != null)
            {
                BodyInputTop.ActivateInputField();
                string topText = BodyInputTop.text ?? string.Empty;
                BodyInputTop.caretPosition = topText.Length;
                BodyInputTop.MoveTextEnd(false);
            }

            _suppressBodyClamp = false;
        }

        /// <summary>프레임을 넘긴 뒤 상단에 포커스 + caret 설정.</summary>
        private IEnumerator CoFocusBodyTopAfterFlow(int caretPosition)
        {
            yield return null;
            yield return null;

            if (BodyInputTop == null)
            {
                _suppressBodyClamp = false;
                yield break;
            }

            BodyInputTop.ActivateInputField();
            yield return null;

            if (BodyInputTop != null)
            {
                string topText = BodyInputTop.text ?? string.Empty;
                BodyInputTop.caretPosition = Mathf.Clamp(caretPosition, 0, topText.Length);
            }

            _suppressBodyClamp = false;
        }

        /// <summary>상단 입력칸 텍스트 줄 수 판정 + 넘치면 상단을 허용 줄 수까지 자르고 하단으로 포커스 이동(경고 없음).</summary>
        private void CheckBodyTopLineCountAndFlowToBottom(string newText)
        {
            if (_suppressBodyClamp || BodyInputTop == null)
            {
                return;
            }

            if (ActiveBodyMaxAllowedLines <= 0)
            {
                return;
            }

            // With no bottom field there is nowhere to move focus, so the top field gets the
            // cut-and-alert treatment instead.
            if (BodyInputBottom == null)
            {
                CheckBodyLineCountForAlert(BodyInputTop, newText, ref _lastBodyTopLineCheckSnapshotWebgl);
                return;
            }

            Text topText = BodyInputTop.textComponent;
            if (topText == null)
            {
                return;
            }

            // A width under 1 means the field has not been laid out yet, for example while
            // inactive. Measuring against that width would wrap almost every character, so the
            // check is skipped.
            float layoutWidth = Mathf.Abs(topText.rectTransform.rect.width);
            if (layoutWidth < 1f)
            {
                return;
            }

            // Flushes pending layout so the rect width and the text settings match what is drawn.
            Canvas.ForceUpdateCanvases();

            string full = newText ?? string.Empty;
            int totalLines = CountBodyTextLines(full, topText, layoutWidth);
            if (totalLines <= ActiveBodyMaxAllowedLines)
            {
                return;
            }

            // Binary search for the longest prefix that still fits. mid rounds up so that lo = mid
            // always moves forward and the loop ends. Example with a 3-line limit where prefixes
            // up to 40 of 50 characters fit: 25 fits, 38 fits, 44 does not (hi 43), 41 does not
            // (hi 40), 39 fits, 40 fits, so the search keeps 40. This relies on the line count
            // never dropping as the prefix grows.
            int lo = 0;
            int hi = full.Length;
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                int lines = CountBodyTextLines(full.Substring(0, mid), topText, layoutWidth);
                if (lines <= ActiveBodyMaxAllowedLines)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid - 1;
                }
            }

            // Characters past the fitting prefix are discarded, not moved into the bottom field.
            // bottomCaretPosition places the cursor at the end of the bottom field's existing
            // text.
            string keepTop = full.Substring(0, lo);
            int bottomCaretPosition = (BodyInputBottom.text ?? string.Empty).Length;

            // The flag stops the text assignment below from re-entering this method. It is cleared
            // before the coroutine starts, and that coroutine never touches it.
            _suppressBodyClamp = true;
            BodyInputTop.text = keepTop;
            BodyInputTop.caretPosition = keepTop.Length;
            BodyInputTop.MoveTextEnd(false);

            if (BodyInputTop.isFocused)
            {
                BodyInputTop.DeactivateInputField();
            }

            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }

            _suppressBodyClamp = false;
            // Focus is handed to the bottom field a few frames later, after the deactivation above
            // has taken effect.
            StartCoroutine(CoFocusBodyBottomAfterFlow(bottomCaretPosition));
        }

        /// <summary>
        /// Uses the same frame timing as the top-field version, with the caret clamped to the
        /// bottom field's current length.
        /// </summary>
        private IEnumerator CoFocusBodyBottomAfterFlow(int caretPosition)
        {
            yield return null;
            yield return null;

            if (BodyInputBottom == null)
            {
                yield break;
            }

            BodyInputBottom.ActivateInputField();
            yield return null;

            if (BodyInputBottom != null)
            {
                string bottomText = BodyInputBottom.text ?? string.Empty;
                BodyInputBottom.caretPosition = Mathf.Clamp(caretPosition, 0, bottomText.Length);
            }
        }

        /// <summary>지정한 입력칸에 대해 줄 수 검사 및 초과 시 자르기 + 토스트 (하단 등).</summary>
        private void CheckBodyLineCountForAlert(InputField targetInput, string newText, ref string webglSnapshot)
        {
            if (_suppressBodyClamp || targetInput == null)
            {
                return;
            }

            if (ActiveBodyMaxAllowedLines <= 0)
            {
                return;
            }

            Text t = targetInput.textComponent;
            if (t == null)
            {
                return;
            }

            float layoutWidth = Mathf.Abs(t.rectTransform.rect.width);
            if (layoutWidth < 1f)
            {
                return;
            }

            Canvas.ForceUpdateCanvases();

            string full = newText ?? string.Empty;
            int totalLines = CountBodyTextLines(full, t, layoutWidth);
            if (totalLines <= ActiveBodyMaxAllowedLines)
            {
                return;
            }

            int lo = 0;
            int hi = full.Length;
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                int lines = CountBodyTextLines(full.Substring(0, mid), t, layoutWidth);
                if (lines <= ActiveBodyMaxAllowedLines)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid - 1;
                }
            }

            string keep = full.Substring(0, lo);

            _suppressBodyClamp = true;
            targetInput.text = keep;
            // A caret that was placed before the cut stays where it was.
            targetInput.caretPosition = Mathf.Min(targetInput.caretPosition, keep.Length);
            _suppressBodyClamp = false;

            ShowCharacterLimitAlert();
        }

        /// <summary>실제 렌더에 쓰이는 TextGenerationSettings로 줄 수 계산.</summary>
        private int CountBodyTextLines(string str, Text text, float layoutWidth)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }

            if (_bodyLineCountGenerator == null)
            {
                _bodyLineCountGenerator = new TextGenerator();
            }

            TextGenerationSettings settings = text.GetGenerationSettings(new Vector2(layoutWidth, 0f));
            _bodyLineCountGenerator.Populate(str, settings);
            return _bodyLineCountGenerator.lineCount;
        }

        private void WirePaperButtons()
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

                // A fresh variable is copied on each iteration; a lambda capturing i itself would
                // see the loop's final value for every button.
                int idx = i;
                paperSelectButtons[i].onClick.AddListener(() => OnPaperSelectButton(idx));
            }
        }

        /// <summary>Call when this phase starts (e.g. stamp finished).</summary>
        public void StartGame()
        {
            // Unbinding first means clearing the texts below cannot trigger line checks. The
            // selection resets to -1, so no highlight or label shows.
            UnbindBodyListeners();

            _playing = true;
            IsLetterWritingPhase = false;
            SelectedPaperIndex = -1;

            // Destroys a texture that no caller took. A taken texture already belongs to its
            // caller.
            ReleaseLastCapturedLetterTexture();
            CloseAlertPanel();
            ClearInputs();
            ClearSelectedLetterTypeText();
            ShowSelectionHidePapers();
            RefreshSelectionActiveImages();
        }

        private void ReleaseLastCapturedLetterTexture()
        {
            if (LastCapturedLetterTexture != null)
            {
                Destroy(LastCapturedLetterTexture);
                LastCapturedLetterTexture = null;
            }
        }

        private void ClearInputs()
        {
            // The flag is set while every paper's fields are emptied, so any still-registered body
            // listener ignores the changes.
            _suppressBodyClamp = true;
            ClearAllPaperVisualTexts();
            _suppressBodyClamp = false;

            // These snapshot strings are reset here on every new game.
            _lastBodyTopLineCheckSnapshotWebgl = null;
            _lastBodyBottomLineCheckSnapshotWebgl = null;
        }

        private void ShowSelectionHidePapers()
        {
            if (paperSelectionPanel != null)
            {
                paperSelectionPanel.SetActive(false);
            }

            // 시작 시 5종 선택 버튼 화면을 보여 준다 (선택된 편지지는 아직 모두 숨김).
            if (paperSelectButtonPanel != null)
            {
                paperSelectButtonPanel.SetActive(true);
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

        void OnPaperSelectButton(int index)
        {
            // Selection is locked once next has been pressed. Picking a paper only updates the
            // highlight and the label; the papers stay hidden until OnClickNextToWriting.
            if (!_playing || IsLetterWritingPhase)
            {
                return;
            }

            if (paperSelectButtons == null || index < 0 || index >= paperSelectButtons.Length)
            {
                return;
            }

            SelectedPaperIndex = index;
            RefreshSelectionActiveImages();
            RefreshSelectedLetterTypeText(index);
        }

        private void ClearSelectedLetterTypeText()
        {
            if (selectedLetterTypeText != null)
            {
                selectedLetterTypeText.text = "";
            }
        }

        /// <summary>선택한 버튼 자식 TMP 텍스트를 그대로 표시. 버튼에 텍스트가 없으면 빈 문자열.</summary>
        private void RefreshSelectedLetterTypeText(int buttonIndex)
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

            // Uses the first TMP label under the button, including inactive ones, trimmed: a label
            // of "  Thanks " shows "Thanks".
            TextMeshProUGUI label = b.GetComponentInChildren<TextMeshProUGUI>(true);
            string kind = label != null && label.text != null ? label.text.Trim() : "";

            if (string.IsNullOrEmpty(kind))
            {
                selectedLetterTypeText.text = "";
            }
            else
            {
                selectedLetterTypeText.text = kind;
            }
        }

        private void RefreshSelectionActiveImages()
        {
            if (_cachedPaperSelectSelectedObjects == null)
            {
                return;
            }

            for (int i = 0; i < _cachedPaperSelectSelectedObjects.Length; i++)
            {
                GameObject go = _cachedPaperSelectSelectedObjects[i];
                if (go == null)
                {
                    continue;
                }

                // Only the selected index is lit. With -1, every highlight object is hidden.
                bool active = SelectedPaperIndex >= 0 && i == SelectedPaperIndex;
                go.SetActive(active);
            }
        }

        /// <summary>Button "다음으로": hide selection buttons, show selection panel and the chosen paper root only.</summary>
        public void OnClickNextToWriting()
        {
            if (!_playing || IsLetterWritingPhase)
            {
                return;
            }

            if (SelectedPaperIndex < 0)
            {
                // This alert bypasses the cooldown because it answers a direct button press.
                ShowAlert(AlertNoTopicSelectedMessage, bypassCooldown: true);
                return;
            }

            // Guards the index used in the loop below. A selection beyond the roots array leaves
            // the selection screen up.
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

            // Shows only the chosen root and hides every other one.
            for (int i = 0; i < paperVisualRoots.Length; i++)
            {
                if (paperVisualRoots[i] != null)
                {
                    paperVisualRoots[i].SetActive(i == SelectedPaperIndex);
                }
            }

            // Binding happens after the root is activated. From here on, every getter reads from
            // this paper's fields.
            BindActivePaperInputListeners(SelectedPaperIndex);
        }

        public string GetTitle()
        {
            return ActiveTitleInput != null ? ActiveTitleInput.text : "";
        }

        /// <summary>
        /// A whitespace-only half is dropped rather than joined. Top "Hi" with bottom "  " returns
        /// "Hi"; top "Hi" with bottom "Bye" returns "Hi\nBye". If both are blank, the bottom text
        /// is returned as is.
        /// </summary>
        public string GetBody()
        {
            string top = BodyInputTop != null ? BodyInputTop.text : "";
            string bottom = BodyInputBottom != null ? BodyInputBottom.text : "";

            if (string.IsNullOrWhiteSpace(top))
            {
                return bottom ?? "";
            }

            if (string.IsNullOrWhiteSpace(bottom))
            {
                return top ?? "";
            }

            return top + "\n" + bottom;
        }

        public string GetRecipientName()
        {
            return ActiveRecipientInput != null ? ActiveRecipientInput.text : "";
        }

        /// <summary>Checks for empty fields, captures the letter, then fires OnLetterComplete.</summary>
        public void OnClickComplete()
        {
            // There is no phase check here. Before a paper is bound, the empty-field check fails
            // and only the alert appears.
            if (!_playing || _letterCompleteCaptureInProgress)
            {
                return;
            }

            if (HasAnyEmptyInputForComplete())
            {
                ShowAlert(AlertEmptyFieldsMessage, bypassCooldown: true);
                return;
            }

            // The capture runs in a coroutine so it can wait for the end of the frame before
            // reading pixels.
            StartCoroutine(CaptureLetterAndCompleteCoroutine());
        }

        private IEnumerator CaptureLetterAndCompleteCoroutine()
        {
            _letterCompleteCaptureInProgress = true;
            // By the end of the frame the screen buffer holds the fully drawn frame that
            // ReadPixels copies.
            yield return new WaitForEndOfFrame();
            Canvas.ForceUpdateCanvases();

            Texture2D tex = null;
            if (leftTopAnchor != null && rightBottomAnchor != null)
            {
                tex = CaptureFromAnchors();
            }

            LastCapturedLetterTexture = tex;
            // _playing is cleared before the event fires, so handlers see the game already ended.
            // The texture may be null if the anchors were missing or the capture failed.
            _playing = false;
            _letterCompleteCaptureInProgress = false;
            OnLetterComplete?.Invoke();
        }

        /// <summary>One-shot: caller takes ownership now, and must Destroy when done to free memory.</summary>
        public Texture2D TakeLastCapturedLetterTexture()
        {
            // Clearing the property means StartGame will not destroy the texture handed out here.
            Texture2D t = LastCapturedLetterTexture;
            LastCapturedLetterTexture = null;
            return t;
        }

        /// <summary>캡처 영역 앵커(선택된 편지지의 앵커 우선) 사이의 화면 영역을 캡처.</summary>
        private Texture2D CaptureFromAnchors()
        {
            // The bound paper's anchors override the inspector anchors one by one, so a paper may
            // override just one corner.
            Transform topLeft = leftTopAnchor;
            Transform bottomRight = rightBottomAnchor;
            if (_boundPaperVisual != null)
            {
                if (_boundPaperVisual.letterCaptureLeftTop != null)
                {
                    topLeft = _boundPaperVisual.letterCaptureLeftTop;
                }

                if (_boundPaperVisual.letterCaptureRightBottom != null)
                {
                    bottomRight = _boundPaperVisual.letterCaptureRightBottom;
                }
            }

            if (topLeft == null || bottomRight == null)
            {
                return null;
            }

            // The canvas is taken from the top-left anchor's parents, and the same camera converts
            // both anchors.
            Canvas canvas = topLeft.GetComponentInParent<Canvas>();
            Camera cam = GetCameraForScreenPoint(canvas);

            Vector2 a = RectTransformUtility.WorldToScreenPoint(cam, topLeft.position);
            Vector2 b = RectTransformUtility.WorldToScreenPoint(cam, bottomRight.position);

            // Sorting the two screen points means the anchors still work if they are placed in
            // swapped corners.
            float xMin = Mathf.Min(a.x, b.x);
            float xMax = Mathf.Max(a.x, b.x);
            float yMin = Mathf.Min(a.y, b.y);
            float yMax = Mathf.Max(a.y, b.y);

            return CaptureScreenRectToTexture2D(xMin, yMin, xMax, yMax);
        }

        /// <summary>RectTransform의 네 모서리를 감싸는 화면 영역을 캡처.</summary>
        private static Texture2D CaptureUIRectToTexture2D(RectTransform rectTransform)
        {
            if (rectTransform == null)
            {
                return null;
            }

            Canvas canvas = rectTransform.GetComponentInParent<Canvas>();
            Camera cam = GetCameraForScreenPoint(canvas);

            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);

            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;

            for (int i = 0; i < 4; i++)
            {
                Vector2 screen = RectTransformUtility.WorldToScreenPoint(cam, corners[i]);
                minX = Mathf.Min(minX, screen.x);
                minY = Mathf.Min(minY, screen.y);
                maxX = Mathf.Max(maxX, screen.x);
                maxY = Mathf.Max(maxY, screen.y);
            }

            return CaptureScreenRectToTexture2D(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Screen Space - Camera and World Space canvases use their assigned camera. An overlay or
        /// camera-less canvas returns null, which WorldToScreenPoint treats as positions already in
        /// screen pixels. No canvas at all falls back to Camera.main.
        /// </summary>
        private static Camera GetCameraForScreenPoint(Canvas canvas)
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

                // Overlay, or no worldCamera assigned: null camera is used for WorldToScreenPoint
                return null;
            }

            return Camera.main;
        }

        /// <summary>WebGL/Desktop: <see cref="Texture2D.ReadPixels"/>. Single-thread only.</summary>
        private static Texture2D CaptureScreenRectToTexture2D(float minX, float minY, float maxX, float maxY)
        {
            float w = Screen.width;
            float h = Screen.height;

            // The area is clipped to the screen. Example on 1920x1080 with anchor points (100,900)
            // and (700,200): x spans 100..700 and y spans 200..900, so a 600x700 texture is read.
            // Parts off screen are cut off, and an area fully off screen returns null.
            minX = Mathf.Clamp(minX, 0f, w);
            maxX = Mathf.Clamp(maxX, 0f, w);
            minY = Mathf.Clamp(minY, 0f, h);
            maxY = Mathf.Clamp(maxY, 0f, h);

            if (maxX <= minX || maxY <= minY)
            {
                return null;
            }

            int width = Mathf.RoundToInt(maxX - minX);
            int height = Mathf.RoundToInt(maxY - minY);
            if (width <= 0 || height <= 0)
            {
                return null;
            }

            // Applies only when the clipped area exceeds the GPU's maximum texture size. Both
            // sides are scaled by one factor, then the read area is recentered and kept on screen,
            // so the result is a centered crop, not a downscaled image. Example with a 4096
            // maximum: 5000x3000 gives a factor of 0.8192, so 4096x2458.
            int maxTex = SystemInfo.maxTextureSize;
            if (width > maxTex || height > maxTex)
            {
                float uniformScale = Mathf.Min((float)maxTex / width, (float)maxTex / height);
                width = Mathf.Max(1, Mathf.RoundToInt(width * uniformScale));
                height = Mathf.Max(1, Mathf.RoundToInt(height * uniformScale));

                float cx = (minX + maxX) * 0.5f;
                float cy = (minY + maxY) * 0.5f;
                minX = cx - width * 0.5f;
                minY = cy - height * 0.5f;
                minX = Mathf.Clamp(minX, 0f, Mathf.Max(0f, w - width));
                minY = Mathf.Clamp(minY, 0f, Mathf.Max(0f, h - height));
            }

            width = Mathf.Min(width, maxTex);
            height = Mathf.Min(height, maxTex);

            try
            {
                // Creates an RGB24 texture with no mipmaps. ReadPixels copies from the active
                // render target using the same lower-left origin as screen coordinates, and Apply
                // uploads the result. Any exception is logged and returns null, so callers must
                // accept a null texture.
                Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
                tex.ReadPixels(new Rect(minX, minY, width, height), 0, 0);
                tex.Apply(false, false);
                return tex;
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[LetterWritingGamePlayMultiBody] UI 캡처 실패: " + ex.Message);
                return null;
            }
        }
    }
}
