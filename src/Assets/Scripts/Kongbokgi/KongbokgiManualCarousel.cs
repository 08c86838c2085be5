/*
 * Lays out up to four manual pages side by side inside a content rect and pages through them by
 * shifting the content horizontally, one page width per step. The inspector layout of the content
 * and each page is copied once and restored on every RefreshLayout, so repeated refreshes start
 * from the authored values. Each page is then placed at its slot times the page width. Every
 * enable calls Initialize(0), which refreshes the layout and jumps to the first page. Prev/next
 * buttons call GoToPage, which either snaps or runs a smoothstep slide coroutine, and the button
 * states are refreshed whenever the page index settles.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Kongbokgi
{
    /// <summary>
    /// 매뉴얼 캐러셀 — ViewPort 반폭만큼 Content를 좌우 이동(페이지 스냅).
    /// </summary>
    public class KongbokgiManualCarousel : MonoBehaviour
    {
        /// <summary>
        /// Caps every loop over manualPages and every page-index clamp, so array entries past the
        /// fourth are ignored and the highest reachable index is 3.
        /// </summary>
        private const int PageCount = 4;

        [Tooltip("왼쪽부터 순서대로 4개 매뉴얼 페이지 루트")]
        public RectTransform[] manualPages = new RectTransform[PageCount];

        [Header("레이아웃")]
        [Tooltip("마스크된 뷰포트(너비 = 한 매뉴얼 화면 너비)")]
        public RectTransform viewport;

        [Tooltip("가로로 4개의 매뉴얼 이미지를 담는 컨텐츠")]
        public RectTransform content;

        [Header("이동")]
        public Button buttonPrev;
        public Button buttonNext;

        [Tooltip("0이면 즉시 이동")]
        public float slideDurationSeconds = 0.22f;

        /// <summary>
        /// Changes only when a move settles (snap, end of slide, or sync on interrupt), so during a
        /// slide it still holds the page the slide started from.
        /// </summary>
        public int CurrentPageIndex { get; private set; }

        /// <summary>
        /// Set by RefreshLayout; content offsets and page x positions are both whole multiples of
        /// it.
        /// </summary>
        private float _pageWidth;
        /// <summary>
        /// Null when no slide is running; GoToPage and OnDisable stop it so two slides never write
        /// the content position at once.
        /// </summary>
        private Coroutine _slideRoutine;

        /// <summary>
        /// Once true, CaptureLayoutIfNeeded returns at once, so the saved baseline stays the first
        /// layout seen even after RefreshLayout rewrites sizes and positions.
        /// </summary>
        private bool _layoutCaptured;
        private Vector2 _contentAnchorMin;
        private Vector2 _contentAnchorMax;
        private Vector2 _contentPivot;
        private Vector2 _contentSizeDelta;
        private float _contentAnchoredPositionY;

        /// <summary>
        /// Horizontal position is left out because RefreshLayout recomputes each page's x from its
        /// slot index.
        /// </summary>
        private struct PageLayoutSnapshot
        {
            public Vector2 anchorMin;
            public Vector2 anchorMax;
            public Vector2 pivot;
            public Vector2 sizeDelta;
            public float anchoredPositionY;
        }

        /// <summary>
        /// Indexed like manualPages; slots whose page is null keep default values.
        /// </summary>
        private readonly PageLayoutSnapshot[] _pageSnapshots = new PageLayoutSnapshot[PageCount];

        private void Awake()
        {
            // Runs before OnEnable's Initialize changes anything, so the snapshot holds the
            // authored layout.
            CaptureLayoutIfNeeded();

            if (buttonPrev != null)
            {
                buttonPrev.onClick.AddListener(OnPrev);
            }

            if (buttonNext != null)
            {
                buttonNext.onClick.AddListener(OnNext);
            }
        }

        private void OnEnable()
        {
            // Every enable returns to the first page without animation.
            Initialize(0);
        }

        private void OnDisable()
        {
            // Clears the handle as well, so after re-enable GoToPage does not treat the stopped
            // slide as running.
            if (_slideRoutine != null)
            {
                StopCoroutine(_slideRoutine);
                _slideRoutine = null;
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

        public void Initialize(int startPageIndex)
        {
            // Forces a layout pass so that ResolvePageWidth reads current rect widths.
            Canvas.ForceUpdateCanvases();
            RefreshLayout();
            // Initialize(7) starts on page 3 and Initialize(-2) on page 0.
            CurrentPageIndex = Mathf.Clamp(startPageIndex, 0, PageCount - 1);
            ApplyContentPositionImmediate();
            RefreshNavButtons();
        }

        /// <summary>
        /// 인스펙터에 저장된 기본 레이아웃으로 복원 후, 현재 뷰포트·매뉴얼 최대 너비로 가로 배치.
        /// </summary>
        public void RefreshLayout()
        {
            if (content == null)
            {
                return;
            }

            // Keeps a baseline available if this public method is called before Awake; after the
            // first capture it does nothing.
            CaptureLayoutIfNeeded();
            // Page sizes are put back from the snapshot before the width is read from the first
            // page.
            RestorePageLayouts();

            int activeCount = GetActivePageCount();
            _pageWidth = ResolvePageWidth();

            // With a page width of 800 and three assigned pages, the content becomes 2400 wide.
            float contentWidth = _pageWidth * activeCount;
            content.anchorMin = _contentAnchorMin;
            content.anchorMax = _contentAnchorMax;
            content.pivot = _contentPivot;
            Vector2 sizeDelta = _contentSizeDelta;
            sizeDelta.x = contentWidth;
            content.sizeDelta = sizeDelta;

            // The current x, which is the scroll offset, is kept; only y is reset to the baseline.
            Vector2 contentPos = content.anchoredPosition;
            contentPos.y = _contentAnchoredPositionY;
            content.anchoredPosition = contentPos;

            // Position comes from the slot index, not from a count of assigned pages, so with
            // width 800 slot 2 sits at x = 1600 even if slot 1 is empty.
            for (int i = 0; i < manualPages.Length && i < PageCount; i++)
            {
                RectTransform page = manualPages[i];
                if (page == null)
                {
                    continue;
                }

                PageLayoutSnapshot snap = _pageSnapshots[i];
                page.anchoredPosition = new Vector2(i * _pageWidth, snap.anchoredPositionY);
            }
        }

        private void RestorePageLayouts()
        {
            for (int i = 0; i < manualPages.Length && i < PageCount; i++)
            {
                RectTransform page = manualPages[i];
                if (page == null)
                {
                    continue;
                }

                PageLayoutSnapshot snap = _pageSnapshots[i];
                page.anchorMin = snap.anchorMin;
                page.anchorMax = snap.anchorMax;
                page.pivot = snap.pivot;
                page.sizeDelta = snap.sizeDelta;
                // Only y is restored here; RefreshLayout sets x right after.
                page.anchoredPosition = new Vector2(page.anchoredPosition.x, snap.anchoredPositionY);
            }
        }

        private int GetActivePageCount()
        {
            int count = 0;
            for (int i = 0; i < manualPages.Length && i < PageCount; i++)
            {
                if (manualPages[i] != null)
                {
                    count++;
                }
            }

            // Never returns less than 1, so the content keeps a nonzero width when no pages are
            // assigned.
            return Mathf.Max(1, count);
        }

        private float ResolvePageWidth()
        {
            RectTransform firstPage = GetFirstManualPage();
            if (firstPage == null)
            {
                return 1f;
            }

            // Uses the first assigned page's rendered width. If that is not positive, it falls
            // back to that page's stored sizeDelta.x, raised to at least 1; with no pages it
            // returns 1.
            float w = firstPage.rect.width;
            if (w > 0f)
            {
                return w;
            }

            int firstIndex = GetFirstManualPageIndex();
            if (firstIndex >= 0)
            {
                return Mathf.Max(1f, _pageSnapshots[firstIndex].sizeDelta.x);
            }

            return 1f;
        }

        private RectTransform GetFirstManualPage()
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

        private int GetFirstManualPageIndex()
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

        private void CaptureLayoutIfNeeded()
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

            // Slots with no page are skipped, so their snapshots stay default.
            for (int i = 0; i < manualPages.Length && i < PageCount; i++)
            {
                RectTransform page = manualPages[i];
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
                    anchoredPositionY = page.anchoredPosition.y
                };
            }

            _layoutCaptured = true;
        }

        public void GoToPage(int index, bool animated)
        {
            // On the last page OnNext asks for index 4, which clamps back to 3, and on the first
            // page OnPrev clamps to 0.
            int target = Mathf.Clamp(index, 0, PageCount - 1);

            if (_slideRoutine != null)
            {
                StopCoroutine(_slideRoutine);
                _slideRoutine = null;
                // A stopped slide leaves the content between pages. Rounding to the nearest page
                // lets the next move start from there, so the content can jump by up to half a
                // page.
                SyncPageIndexFromContent();
                RefreshNavButtons();
            }

            // Snaps when animation is off or the duration is zero or negative.
            if (!animated || slideDurationSeconds <= 0f)
            {
                CurrentPageIndex = target;
                ApplyContentPositionImmediate();
                RefreshNavButtons();
                return;
            }

            _slideRoutine = StartCoroutine(SlideToIndex(target));
        }

        private IEnumerator SlideToIndex(int targetIndex)
        {
            // Starts from the stored page position, not from the content's actual x.
            float startX = GetContentXForIndex(CurrentPageIndex);
            float endX = GetContentXForIndex(targetIndex);
            float t = 0f;

            while (t < slideDurationSeconds)
            {
                // Uses unscaled time so the slide still advances when Time.timeScale is 0.
                t += Time.unscaledDeltaTime;
                float u = Mathf.Clamp01(t / slideDurationSeconds);
                // Smoothstep easing: u = 0.25 becomes 0.15625 and u = 0.5 stays 0.5, so the motion
                // eases in and out.
                u = u * u * (3f - 2f * u);
                float x = Mathf.Lerp(startX, endX, u);
                SetContentAnchoredX(x);
                yield return null;
            }

            // Commits the new index only after the slide ends, then places the content exactly on
            // the target page.
            CurrentPageIndex = targetIndex;
            ApplyContentPositionImmediate();
            _slideRoutine = null;
            RefreshNavButtons();
        }

        private void OnPrev()
        {
            GoToPage(CurrentPageIndex - 1, true);
        }

        private void OnNext()
        {
            GoToPage(CurrentPageIndex + 1, true);
        }

        private float GetContentXForIndex(int pageIndex)
        {
            // With a page width of 800, page 2 maps to x = -1600; the content moves left to reveal
            // later pages.
            return -_pageWidth * pageIndex;
        }

        private void ApplyContentPositionImmediate()
        {
            SetContentAnchoredX(GetContentXForIndex(CurrentPageIndex));
        }

        private void SyncPageIndexFromContent()
        {
            // Avoids dividing by a zero page width.
            if (content == null || _pageWidth <= 0)
            {
                return;
            }

            float x = content.anchoredPosition.x;
            // With width 800 and x = -1300, -x / width = 1.625, which rounds to page 2.
            int index = Mathf.RoundToInt(-x / _pageWidth);
            CurrentPageIndex = Mathf.Clamp(index, 0, PageCount - 1);
        }

        private void SetContentAnchoredX(float x)
        {
            if (content == null)
            {
                return;
            }

            Vector2 pos = content.anchoredPosition;
            pos.x = x;
            content.anchoredPosition = pos;
        }

        private void RefreshNavButtons()
        {
            // Prev is enabled on pages 1 to 3 and next on pages 0 to 2.
            ApplyNavButtonState(buttonPrev, CurrentPageIndex > 0);
            ApplyNavButtonState(buttonNext, CurrentPageIndex < PageCount - 1);
        }

        /// <summary>Unity UI Button은 interactable false 시 Pressed 스프라이트를 표시하므로 Inactive 자식으로 대체 표시.</summary>
        private static void ApplyNavButtonState(Button button, bool interactable)
        {
            if (button == null)
            {
                return;
            }

            button.interactable = interactable;
            // Looks for a direct child named exactly "inactive"; buttons without one only change
            // interactable.
            Transform inactive = button.transform.Find("inactive");
            if (inactive != null)
            {
                inactive.gameObject.SetActive(!interactable);
            }
        }
    }
}
