/*
 * Slides a content strip of four equal-width shop panels sideways behind a viewport, so one shop
 * shows at a time. RefreshLayout sizes the content to four viewport widths and lines the panels up
 * side by side. It must run before any positioning, because it sets the cached width that every
 * offset is computed from. The Prev and Next buttons call GoToShop, which either snaps or starts a
 * smoothstep coroutine. CurrentShopIndex changes only when a slide finishes, and the buttons are
 * disabled at either end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Jangbogi
{
    /// <summary>
    /// 상점 1~4를 가로로 이어 붙인 Content를 좌우로 이동합니다.
    /// - Viewport가 Mask이며 너비가 상점 1장과 같아야 합니다.
    /// - Content는 자식으로 4개의 상점 루트(ShopPanel)를 두고, 너비 = viewport 너비×4 입니다.
    /// </summary>
    public class JangbogiShopCarousel : MonoBehaviour
    {
        [Header("레이아웃")]
        [Tooltip("마스크된 뷰포트(너비 = 한 상점 화면 너비)")]
        public RectTransform viewport;
        [Tooltip("왼쪽부터 순서대로 4개 상점 루트")]
        public RectTransform[] shopPanels = new RectTransform[4];
        [Tooltip("가로로 4개의 상점 패널을 담는 컨텐츠")]
        public RectTransform content;

        [Header("이동")]
        [Tooltip("0이면 즉시 이동")]
        public float slideDurationSeconds = 0.22f;
        public Button buttonPrev;
        public Button buttonNext;

        public int CurrentShopIndex { get; private set; }

        /// <summary>
        /// Cached by RefreshLayout; it stays zero until then, so every computed content offset is
        /// 0.
        /// </summary>
        private float _viewportWidth;
        private Coroutine _slideRoutine;

        private void Awake()
        {
            if (buttonPrev != null)
            {
                buttonPrev.onClick.AddListener(OnPrev);
            }

            if (buttonNext != null)
            {
                buttonNext.onClick.AddListener(OnNext);
            }
        }

        private void OnDestroy()
        {
            if (buttonPrev != null)
            {
                buttonPrev.onClick.RemoveListener(OnPrev);
            }

            if (buttonNext != null)
            {
                buttonNext.onClick.RemoveListener(OnNext);
            }
        }

        /// <summary>첫 상점(0) 진입 등: 레이아웃 갱신 후 지정한 상점으로 즉시 스냅</summary>
        public void Initialize(int startShopIndex)
        {
            RefreshLayout();
            // Clamped to 0..3 to match the four panels; for example, 7 becomes 3.
            CurrentShopIndex = Mathf.Clamp(startShopIndex, 0, 3);
            ApplyContentPositionImmediate();
            RefreshNavButtons();
        }

        public void RefreshLayout()
        {
            if (viewport == null || content == null)
            {
                return;
            }

            // Floored at 1 so that a viewport not yet laid out (width 0) does not give zero-width
            // panels or a divide by zero in SyncShopIndexFromContent.
            _viewportWidth = Mathf.Max(1f, viewport.rect.width);
            // Anchored to the left edge and stretched vertically, so anchoredPosition.x is the
            // content's left offset from the viewport's left edge.
            content.anchorMin = new Vector2(0f, 0f);
            content.anchorMax = new Vector2(0f, 1f);
            content.pivot = new Vector2(0f, 0.5f);
            content.anchoredPosition = Vector2.zero;
            // For example, an 800-wide viewport gives a 3200-wide content strip.
            content.sizeDelta = new Vector2(_viewportWidth * 4f, content.sizeDelta.y);

            // Only the first four entries are laid out, even if the array is longer.
            for (int i = 0; i < shopPanels.Length && i < 4; i++)
            {
                RectTransform panel = shopPanels[i];
                if (panel == null)
                {
                    continue;
                }

                panel.anchorMin = new Vector2(0f, 0f);
                panel.anchorMax = new Vector2(0f, 1f);
                panel.pivot = new Vector2(0f, 0.5f);
                // Panel i starts at i times the width: 0, 800, 1600 and 2400 for an 800 viewport.
                // A sizeDelta y of 0 with the stretched anchors makes each panel as tall as the
                // content.
                panel.anchoredPosition = new Vector2(i * _viewportWidth, 0f);
                panel.sizeDelta = new Vector2(_viewportWidth, 0f);
            }
        }

        public void GoToShop(int index, bool animated)
        {
            int targetIndex = Mathf.Clamp(index, 0, 3);
            // When a slide is interrupted, the index is re-derived from wherever the content
            // stopped. The next slide then starts from that nearest shop position.
            if (_slideRoutine != null)
            {
                StopCoroutine(_slideRoutine);
                _slideRoutine = null;
                SyncShopIndexFromContent();
                RefreshNavButtons();
            }

            // Snaps immediately when animation is off or the duration is zero or negative.
            if (!animated || slideDurationSeconds <= 0f)
            {
                CurrentShopIndex = targetIndex;
                ApplyContentPositionImmediate();
                RefreshNavButtons();
                return;
            }

            _slideRoutine = StartCoroutine(SlideToIndex(targetIndex));
        }

        private IEnumerator SlideToIndex(int targetIndex)
        {
            float startX = GetContentXForIndex(CurrentShopIndex);
            float endX = GetContentXForIndex(targetIndex);
            float t = 0f;

            while (t < slideDurationSeconds)
            {
                // Unscaled time lets the slide run even while Time.timeScale is 0.
                t += Time.unscaledDeltaTime;
                float normalized = Mathf.Clamp01(t / slideDurationSeconds);
                // Smoothstep easing (3t² − 2t³): 0.25 becomes 0.15625 and 0.5 stays 0.5, so the
                // motion starts and ends slowly.
                normalized = normalized * normalized * (3f - 2f * normalized);
                float x = Mathf.Lerp(startX, endX, normalized);
                SetContentAnchoredX(x);
                yield return null;
            }

            // The final snap puts the content exactly on endX in case the last frame stopped short
            // of it.
            CurrentShopIndex = targetIndex;
            ApplyContentPositionImmediate();
            _slideRoutine = null;
            RefreshNavButtons();
        }

        private void OnPrev()
        {
            GoToShop(CurrentShopIndex - 1, true);
        }

        private void OnNext()
        {
            GoToShop(CurrentShopIndex + 1, true);
        }

        private float GetContentXForIndex(int shopIndex)
        {
            // Shops move left as the index grows; shop 2 with an 800-wide viewport gives x =
            // −1600.
            return -_viewportWidth * shopIndex;
        }

        private void ApplyContentPositionImmediate()
        {
            SetContentAnchoredX(GetContentXForIndex(CurrentShopIndex));
        }

        private void SyncShopIndexFromContent()
        {
            if (content == null || _viewportWidth <= 0f)
            {
                return;
            }

            float x = content.anchoredPosition.x;
            // For example, x = −1000 with width 800 gives 1.25, which rounds to 1 and is then
            // clamped to 0..3.
            int idx = Mathf.RoundToInt(-x / _viewportWidth);
            CurrentShopIndex = Mathf.Clamp(idx, 0, 3);
        }

        private void SetContentAnchoredX(float x)
        {
            if (content == null)
            {
                return;
            }

            Vector2 p = content.anchoredPosition;
            p.x = x;
            content.anchoredPosition = p;
        }

        private void RefreshNavButtons()
        {
            if (buttonPrev != null)
            {
                buttonPrev.interactable = CurrentShopIndex > 0;
            }

            if (buttonNext != null)
            {
                buttonNext.interactable = CurrentShopIndex < 3;
            }
        }
    }
}
