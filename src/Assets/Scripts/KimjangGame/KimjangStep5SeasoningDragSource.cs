/*
 * Lets the player drag from a seasoning source that stays in place while a separate preview cursor
 * follows the pointer. On release, the pointer data goes to the owning GameStep_5 through
 * TryProcessDropOnZone. Configure must run first, because with no owner every drag is ignored.
 * Each handler also checks IsSeasoningStepComplete, so once the owner reports completion, no new
 * preview appears, the preview stops moving and no drop is passed on.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace KimjangGame
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class KimjangStep5SeasoningDragSource : MonoBehaviour,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Tooltip("드래그 중에만 표시되는 커서/프리뷰 RectTransform")]
        public RectTransform dragPreviewCursor;

        private RectTransform _rectTransform;
        private CanvasGroup _canvasGroup;
        private Canvas _rootCanvas;
        private GameStep_5 _owner;

        private void Awake()
        {
            // Hidden at start so the preview shows only between OnBeginDrag and OnEndDrag.
            if (dragPreviewCursor != null)
            {
                dragPreviewCursor.gameObject.SetActive(false);
            }
        }

        public void Configure(GameStep_5 owner, Canvas rootCanvas)
        {
            _owner = owner;
            _rootCanvas = rootCanvas;
            _rectTransform = GetComponent<RectTransform>();
            _canvasGroup = GetComponent<CanvasGroup>();
            if (_canvasGroup == null)
            {
                // Added when missing so that raycast blocking can always be switched during a
                // drag.
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_owner == null || _owner.IsSeasoningStepComplete() || _rectTransform == null || eventData == null)
            {
                return;
            }

            if (_canvasGroup != null)
            {
                // Raycasts are switched off before the preview check, so this happens even without
                // a preview, and OnEndDrag always switches them back on.
                _canvasGroup.blocksRaycasts = false;
            }

            if (dragPreviewCursor == null)
            {
                return;
            }

            dragPreviewCursor.gameObject.SetActive(true);
            // Moved to the end of its sibling list so it draws over its siblings. Its Image is
            // then made non-raycastable so the cursor never becomes a hit target under the
            // pointer.
            dragPreviewCursor.SetAsLastSibling();
            SetPreviewPosition(eventData);

            Image cursorImage = dragPreviewCursor.GetComponent<Image>();
            if (cursorImage != null)
            {
                cursorImage.raycastTarget = false;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_owner == null || _owner.IsSeasoningStepComplete() || eventData == null)
            {
                return;
            }

            if (dragPreviewCursor == null || !dragPreviewCursor.gameObject.activeSelf)
            {
                return;
            }

            SetPreviewPosition(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // This cleanup runs before the completion check, so a drag that ends after the step
            // has completed still restores raycasts and hides the preview.
            if (_canvasGroup != null)
            {
                _canvasGroup.blocksRaycasts = true;
            }

            if (dragPreviewCursor != null)
            {
                dragPreviewCursor.gameObject.SetActive(false);
            }

            if (_owner == null || _owner.IsSeasoningStepComplete())
            {
                return;
            }

            _owner.TryProcessDropOnZone(eventData);
        }

        private void SetPreviewPosition(PointerEventData eventData)
        {
            if (dragPreviewCursor == null)
            {
                return;
            }

            Camera cam = eventData.pressEventCamera;
            // The pointer is projected onto the root canvas plane when a canvas was given,
            // otherwise onto the cursor's own parent. If neither yields a point, the raw screen
            // position is used.
            RectTransform previewParent = _rootCanvas != null
                ? _rootCanvas.transform as RectTransform
                : dragPreviewCursor.parent as RectTransform;
            if (previewParent != null)
            {
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(
                        previewParent,
                        eventData.position,
                        cam,
                        out Vector3 worldPoint))
                {
                    dragPreviewCursor.position = worldPoint;
                    return;
                }
            }

            dragPreviewCursor.position = eventData.position;
        }
    }
}
