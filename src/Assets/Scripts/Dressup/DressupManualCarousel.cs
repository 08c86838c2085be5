/*
 * Pages through manual screens by sliding one horizontal content strip inside a masked viewport,
 * using the previous and next buttons. The starting layout of the content and of each page is
 * captured once. Each RefreshLayout restores that layout, sets the strip width to page width times
 * the number of assigned pages, and lines the pages up side by side. A page is shown by setting
 * content x to minus page width times page index. GoToPage either jumps there or runs a smoothstep
 * coroutine, and every enable starts again at page 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Dressup
{
    /// <summary>
    /// 2페이지 매뉴얼 캐러셀. ◀/▶로 페이지 넘김, 스와이프는 하지 않습니다.
    /// </summary>
    public class DressupManualCarousel : MonoBehaviour
    {
        /// <summary>
        /// Every index is clamped to 0..PageCount-1, and the page arrays are walked only up to this
        /// count, even if manualPages is longer.
        /// </summary>
        const int PageCount = 2;

        [Header("레이아웃"), Tooltip("마스크된 뷰포트(너비 = 한 매뉴얼 화면 너비)")]
        public RectTransform viewport;

        [Tooltip("가로로 4개의 매뉴얼 이미지를 담는 컨텐츠")]
        public RectTransform content;

        [Tooltip("왼쪽부터 순서대로 4개 매뉴얼 페이지 루트")]
        public RectTransform[] manualPages = new RectTransform[PageCount];

        [Tooltip("0이면 즉시 이동")]
        public float slideDurationSeconds = 0.22f;

        [Header("이동")]
        public Button buttonPrev;
        public Button buttonNext;

        /// <summary>
        /// Width of one page in content units. RefreshLayout sets it, and every position
        /// calculation uses it.
        /// </summary>
        float _pageWidth;
        Coroutine _slideRoutine;
        /// <summary>
        /// Once this is true the layout is never captured again, so later changes to the content's
        /// or pages' anchors or sizes are overwritten on refresh.
        /// </summary>
        bool _layoutCaptured;

        Vector2 _contentAnchorMin;
        Vector2 _contentAnchorMax;
        Vector2 _contentPivot;
        Vector2 _contentSizeDelta;
        float _contentAnchoredPositionY;
        PageLayoutSnapshot[] _pageSnapshots = new PageLayoutSnapshot[PageCount];

        struct PageLayoutSnapshot
        {
            public Vector2 anchorMin;
            public Vector2 anchorMax;
            public Vector2 pivot;
            public Vector2 sizeDelta;
            public float anchoredPositionY;
        }

        public int CurrentPageIndex { get; private set; }

        void Awake()
        {
            // Capturing here, before OnEnable calls Initialize, records the layout as authored,
            // before any refresh changes it.
            CaptureLayoutIfNeeded();
            if (buttonPrev != null) buttonPrev.onClick.AddListener(OnPrev);
            if (buttonNext != null) buttonNext.onClick.AddListener(OnNext);
        }

        void OnEnable()
        {
            // Every enable resets to page 0 with no animation.
            Initialize(0);
        }

        /// <summary>
        /// Clears the handle so that GoToPage does not treat a stopped slide as still running.
        /// </summary>
        void OnDisable()
        {
            if (_slideRoutine != null)
            {
                StopCoroutine(_slideRoutine);
                _slideRoutine = null;
            }
        }

        void OnDestroy()
        {
            if (buttonPrev != null) buttonPrev.onClick.RemoveListener(OnPrev);
            if (buttonNext != null) buttonNext.onClick.RemoveListener(OnNext);
        }

        public void Initialize(int startPageIndex)
        {
            // Forces a canvas layout pass so that ResolvePageWidth reads a current rect width, not
            // a stale or zero one.
            Canvas.ForceUpdateCanvases();
            RefreshLayout();
            CurrentPageIndex = Mathf.Clamp(startPageIndex, 0, PageCount - 1);
            ApplyContentPositionImmediate();
            RefreshNavButtons();
        }

        public void RefreshLayout()
        {
            if (content == null)
            {
                return;
            }

            CaptureLayoutIfNeeded();
            // Restores the snapshots first, so the width is measured from the authored page layout
            // and not from values changed since the capture.
            RestorePageLayouts();

            int activePageCount = GetActivePageCount();
            _pageWidth = ResolvePageWidth();
            // For example, two assigned pages 1080 wide give a strip 2160 wide. With no pages
            // assigned the count is 1.
            float stripWidth = _pageWidth * activePageCount;

            content.anchorMin = _contentAnchorMin;
            content.anchorMax = _contentAnchorMax;
            content.pivot = _contentPivot;

            Vector2 size = _contentSizeDelta;
            size.x = stripWidth;
            content.sizeDelta = size;

            Vector2 pos = content.anchoredPosition;
            pos.y = _contentAnchoredPositionY;
            content.anchoredPosition = pos;

            // Page i is placed at x = i × width and keeps its captured y. Page 1 with width 1080
            // sits at 1080.
            for (int i = 0; i < manualPages.Length && i < PageCount; i++)
            {
                var page = manualPages[i];
                if (page == null)
                {
                    continue;
                }

                var snapshot = _pageSnapshots[i];
                page.anchoredPosition = new Vector2(i * _pageWidth, snapshot.anchoredPositionY);
            }
        }

        void RestorePageLayouts()
        {
            for (int i = 0; i < manualPages.Length && i < PageCount; i++)
            {
                var page = manualPages[i];
                if (page == null)
                {
                    continue;
                }

                var snapshot = _pageSnapshots[i];
                page.anchorMin = snapshot.anchorMin;
                page.anchorMax = snapshot.anchorMax;
                page.pivot = snapshot.pivot;
                page.sizeDelta = snapshot.sizeDelta;
                page.anchoredPosition = new Vector2(page.anchoredPosition.x, snapshot.anchoredPositionY);
            }
        }

        int GetActivePageCount()
        {
            int count = 0;
            for (int i = 0; i < manualPages.Length && i < PageCount; i++)
            {
                if (manualPages[i] != null)
                {
                    count++;
                }
            }

            return Mathf.Max(1, count);
        }

        /// <summary>
        /// If the first page's rect has no width yet, falls back to its snapshot sizeDelta.x (at
        /// least 1). If no page is assigned, returns 1. The width therefore never reaches 0, which
        /// keeps SyncPageIndexFromContent's division valid.
        /// </summary>
        float ResolvePageWidth()
        {
            // 첫 페이지 rect 폭을 한 화면 폭으로 사용
            var firstPage = GetFirstManualPage();
            if (firstPage == null)
            {
                return 1f;
            }

            float width = firstPage.rect.width;
            if (width > 0f)
            {
                return width;
            }

            int firstPageIndex = GetFirstManualPageIndex();
            if (firstPageIndex >= 0)
            {
                return Mathf.Max(1f, _pageSnapshots[firstPageIndex].sizeDelta.x);
            }

            return 1f;
        }

        RectTransform GetFirstManualPage()
        {
            for (int i = 0; i < manualPages.Length && i < PageCount; i++)
            {
                if (manualPages[i] != null)
                {
                    return manualPages[i];
                }
            }

            return null;
        }

        int GetFirstManualPageIndex()
        {
            for (int i = 0; i < manualPages.Length && i < PageCount; i++)
            {
                if (manualPages[i] != null)
                {
                    return i;
                }
            }

            return -1;
        }

        void CaptureLayoutIfNeeded()
        {
            if (_layoutCaptured)
            {
                return;
            }

            if (content != null)
            {
                _contentAnchorMin = content.anchorMin;
                _contentAnchorMax = content.anchorMax;
                _contentPivot = content.pivot;
                _contentSizeDelta = content.sizeDelta;
                _contentAnchoredPositionY = content.anchoredPosition.y;
            }

            for (int i = 0; i < manualPages.Length && i < PageCount; i++)
            {
                var page = manualPages[i];
                if (page == null)
                {
                    continue;
                }

                _pageSnapshots[i] = new PageLayoutSnapshot
                {
                    anchorMin = page.anchorMin,
                    anchorMax = page.anchorMax,
                    pivot = page.pivot,
                    sizeDelta = page.sizeDelta,
                    anchoredPositionY = page.anchoredPosition.y,
                };
            }

            _layoutCaptured = true;
        }

        public void GoToPage(int index, bool animated)
        {
            int target = Mathf.Clamp(index, 0, PageCount - 1);
            // A click during a slide stops it and rounds the current content x to the nearest
            // page, so the new target is computed from where the strip actually is.
            if (_slideRoutine != null)
            {
                // 전환 중 클릭 시 현재 화면 위치로 페이지 인덱스를 맞춤
                StopCoroutine(_slideRoutine);
                _slideRoutine = null;
                SyncPageIndexFromContent();
                RefreshNavButtons();
            }

            // If animated is false, or the duration is zero or negative, the strip snaps straight
            // to the target.
            if (!animated || slideDurationSeconds <= 0f)
            {
                CurrentPageIndex = target;
                ApplyContentPositionImmediate();
                RefreshNavButtons();
                return;
            }

            _slideRoutine = StartCoroutine(SlideToIndex(target));
        }

        IEnumerator SlideToIndex(int targetIndex)
        {
            // The slide starts from the current page index, not the current x. After an
            // interrupted slide, the strip first moves to the synced page's position.
            float startX = GetContentXForIndex(CurrentPageIndex);
            float endX = GetContentXForIndex(targetIndex);

            float t = 0f;
            while (t < slideDurationSeconds)
            {
                // Unscaled time keeps the slide moving while Time.timeScale is 0.
                t += Time.unscaledDeltaTime;
                float normalized = Mathf.Clamp01(t / slideDurationSeconds);
                // Smoothstep 3n² − 2n³ eases in and out. At n = 0.5 it gives 0.5; at n = 0.25 it
                // gives about 0.156.
                float smoothed = normalized * normalized * (3f - 2f * normalized);
                float currentX = Mathf.Lerp(startX, endX, smoothed);
                SetContentAnchoredX(currentX);
                yield return null;
            }

            // The index changes only when the slide finishes. An interrupted slide relies on
            // SyncPageIndexFromContent instead.
            CurrentPageIndex = targetIndex;
            ApplyContentPositionImmediate();
            _slideRoutine = null;
            RefreshNavButtons();
        }

        void OnPrev()
        {
            // GoToPage clamps any step past either end, and the buttons are already disabled
            // there.
            GoToPage(CurrentPageIndex - 1, animated: true);
        }

        void OnNext()
        {
            GoToPage(CurrentPageIndex + 1, animated: true);
        }

        float GetContentXForIndex(int pageIndex)
        {
            return -_pageWidth * pageIndex;
        }

        void ApplyContentPositionImmediate()
        {
            SetContentAnchoredX(GetContentXForIndex(CurrentPageIndex));
        }

        void SyncPageIndexFromContent()
        {
            if (content == null || _pageWidth <= 0f)
            {
                return;
            }

            // For example, with width 1080 and content x −700, 700 / 1080 ≈ 0.65, which rounds to
            // page 1.
            int estimated = Mathf.RoundToInt(-content.anchoredPosition.x / _pageWidth);
            CurrentPageIndex = Mathf.Clamp(estimated, 0, PageCount - 1);
        }

        void SetContentAnchoredX(float x)
        {
            if (content == null)
            {
                return;
            }

            var pos = content.anchoredPosition;
            pos.x = x;
            content.anchoredPosition = pos;
        }

        void RefreshNavButtons()
        {
            ApplyNavButtonState(buttonPrev, CurrentPageIndex > 0);
            ApplyNavButtonState(buttonNext, CurrentPageIndex < PageCount - 1);
        }

        static void ApplyNavButtonState(Button button, bool interactable)
        {
            if (button == null)
            {
                return;
            }

            button.interactable = interactable;

            // 버튼 하위 "inactive" GameObject(비활성 아이콘)는 interactable과 항상 반대로 유지
            Transform inactiveChild = button.transform.Find("inactive");
            if (inactiveChild != null)
            {
                inactiveChild.gameObject.SetActive(!interactable);
            }
        }
    }
}
