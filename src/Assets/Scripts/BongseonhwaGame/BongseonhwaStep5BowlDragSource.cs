/*
 * Drags a bowl piece onto a nail slot, with an optional preview cursor that is hidden except
 * during a drag. The preview's start position is recorded once, and the preview is hidden at that
 * moment. Configure and OnEndDrag return it to that start and hide it again. The bowl stops
 * blocking raycasts while dragging. On release, the UI hits under the pointer are searched for a
 * BongseonhwaStep4NailDropSlot that accepts the drop. If no preview is assigned, only the drop
 * check runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BongseonhwaGame
{
    /// <summary>
    /// 5단계(양파 껍질 뜸): 사발 조각을 드래그해 손톱 슬롯에 놓아 첨부로 진행합니다.
    /// </summary>
    [DisallowMultipleComponent]
    public class BongseonhwaStep5BowlDragSource : MonoBehaviour,
        IBeginDragHandler,
        IDragHandler,
        IEndDragHandler
    {
        [Tooltip("드래그 중에 표시·이동할 프리뷰 RectTransform(선택). 비우면 드롭 판정만 수행.")]
        public RectTransform dragPreviewCursor;

        /// <summary>
        /// This is found or added on demand, and its blocksRaycasts is off only between the start
        /// and end of a drag.
        /// </summary>
        private CanvasGroup _bowlCanvasGroup;
        private Vector3 _dragPreviewInitialWorldPosition;
        /// <summary>
        /// This flag keeps the first recorded start position from being replaced by one taken
        /// mid-drag.
        /// </summary>
        private bool _hasDragPreviewInitialPosition;

        private void Awake()
        {
            EnsureBowlCanvasGroup();
            EnsureRaycastGraphicOnThisObject();
            CacheDragPreviewInitialPositionIfNeeded();
        }

        /// <summary>
        /// Resets the bowl for a new run: the preview is returned to its start and hidden until the
        /// next drag.
        /// </summary>
        public void Configure()
        {
            EnsureBowlCanvasGroup();
            CacheDragPreviewInitialPositionIfNeeded();
            ResetDragPreviewToInitialPosition();
            if (dragPreviewCursor != null)
                dragPreviewCursor.gameObject.SetActive(false);
        }

        private void CacheDragPreviewInitialPositionIfNeeded()
        {
            if (dragPreviewCursor == null || _hasDragPreviewInitialPosition)
                return;

            _dragPreviewInitialWorldPosition = dragPreviewCursor.position;
            _hasDragPreviewInitialPosition = true;
            // Hiding the preview here means it stays invisible from Awake onward until OnBeginDrag
            // shows it.
            dragPreviewCursor.gameObject.SetActive(false);
        }

        private void ResetDragPreviewToInitialPosition()
        {
            if (dragPreviewCursor == null || !_hasDragPreviewInitialPosition)
                return;

            dragPreviewCursor.position = _dragPreviewInitialWorldPosition;
        }

        private void EnsureBowlCanvasGroup()
        {
            if (_bowlCanvasGroup == null)
                _bowlCanvasGroup = GetComponent<CanvasGroup>();
            if (_bowlCanvasGroup == null)
                _bowlCanvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        private void EnsureRaycastGraphicOnThisObject()
        {
            // Without a Graphic, the UI raycaster cannot hit the bowl and no drag events arrive,
            // so a nearly transparent Image (alpha 0.01) is added to catch them.
            if (GetComponent<Graphic>() != null)
                return;

            var img = gameObject.AddComponent<Image>();
            img.color = new Color(1f, 1f, 1f, 0.01f);
            img.raycastTarget = true;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData == null)
                return;

            EnsureBowlCanvasGroup();
            // For the rest of the drag, raycasts pass through the bowl to the objects beneath it.
            _bowlCanvasGroup.blocksRaycasts = false;

            if (dragPreviewCursor != null)
            {
                dragPreviewCursor.gameObject.SetActive(true);
                dragPreviewCursor.SetAsLastSibling();
                // The preview starts where the pointer was pressed, and OnDrag then moves it with
                // the pointer.
                dragPreviewCursor.position = eventData.pressPosition;
                var img = dragPreviewCursor.GetComponent<Image>();
                // This keeps the preview under the pointer from catching the drop raycast.
                if (img != null)
                    img.raycastTarget = false;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (eventData == null || dragPreviewCursor == null)
                return;

            dragPreviewCursor.position = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            EnsureBowlCanvasGroup();
            // This runs before the null check, so the bowl always gets raycast blocking back and
            // the preview is hidden.
            _bowlCanvasGroup.blocksRaycasts = true;
            if (dragPreviewCursor != null)
            {
                ResetDragPreviewToInitialPosition();
                dragPreviewCursor.gameObject.SetActive(false);
            }

            if (eventData == null)
                return;

            var results = new List<RaycastResult>();
            // Hits come sorted front to back. The first slot whose TryAcceptDrop returns true ends
            // the loop, and filled slots return false so later hits are still tried. Each hit
            // object is checked, then its parents.
            EventSystem.current.RaycastAll(eventData, results);

            for (var i = 0; i < results.Count; i++)
            {
                var go = results[i].gameObject;
                var slot = go.GetComponent<BongseonhwaStep4NailDropSlot>();
                if (slot == null)
                    slot = go.GetComponentInParent<BongseonhwaStep4NailDropSlot>();
                if (slot == null || !slot.TryAcceptDrop())
                    continue;

                break;
            }
        }
    }
}
