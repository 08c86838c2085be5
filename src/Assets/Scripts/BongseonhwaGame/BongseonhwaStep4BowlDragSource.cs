/*
 * Lets the player drag the bowl icon and, on release, fills the nail drop slot under the pointer.
 * Awake and Configure make sure the bowl has a CanvasGroup and a raycastable Graphic, record the
 * preview cursor's starting world position once, and put the preview in idle mode. While dragging,
 * the bowl stops blocking raycasts and the preview follows the pointer with its DragMode child
 * shown. On drag end, raycasts are restored and the preview goes back to its start with IdleMode
 * shown. A raycast over all UI hits then looks for a BongseonhwaStep4NailDropSlot that accepts the
 * drop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BongseonhwaGame
{
    /// <summary>
    /// 사발 아이콘에 붙여 드래그한 뒤, 드롭 지점의 <see cref="BongseonhwaStep4NailDropSlot"/>에 하위 Active 비주얼을 켭니다.
    /// 4단계「사발로 갈기」: 드롭 시 결과 이미지가 Active 자식에서만 보여 사발이 보이지 않음.
    /// </summary>
    [DisallowMultipleComponent]
    public class BongseonhwaStep4BowlDragSource : MonoBehaviour,
        IPointerDownHandler,
        IBeginDragHandler,
        IDragHandler,
        IEndDragHandler
    {
        /// <summary>
        /// These are names of direct children of the preview cursor, which Transform.Find matches
        /// exactly; if a child is renamed in the scene, the mode switch silently skips it.
        /// </summary>
        private const string PreviewChildIdleMode = "IdleMode";
        private const string PreviewChildDragMode = "DragMode";

        [Tooltip("씬에 배치된 프리뷰 RectTransform(Image는 인스펙터에서 스프라이트 지정). 하위 자식 IdleMode, DragMode.")]
        public RectTransform dragPreviewCursor;

        /// <summary>
        /// This is looked up or added on demand, and its blocksRaycasts is off only between the
        /// start and end of a drag.
        /// </summary>
        private CanvasGroup _bowlCanvasGroup;
        /// <summary>
        /// This is recorded once, on the first call that finds a cursor assigned; the flag below
        /// stops later calls from overwriting it with a position the preview was dragged to.
        /// </summary>
        private Vector3 _dragPreviewInitialWorldPosition;
        private bool _hasDragPreviewInitialPosition;

        /// <summary>
        /// This records which cursor the IdleMode/DragMode lookups belong to, so assigning a
        /// different dragPreviewCursor makes the next refresh search again.
        /// </summary>
        private RectTransform _cachedCursorForModeChildren;
        private Transform _cachedIdleMode;
        private Transform _cachedDragMode;

        private void Awake()
        {
            EnsureBowlCanvasGroup();
            EnsureRaycastGraphicOnThisObject();
            // The position is captured before anything has moved the preview, so the stored start
            // is its scene position.
            CacheDragPreviewInitialPositionIfNeeded();
            SetPreviewModeChildrenIdle();
        }

        /// <summary>
        /// Resets the bowl for a new run of the step. Caching first covers a cursor assigned after
        /// Awake, then the preview returns to its recorded start in idle mode.
        /// </summary>
        public void Configure(GameStep_4 gameStep)
        {
            EnsureBowlCanvasGroup();
            CacheDragPreviewInitialPositionIfNeeded();
            ResetDragPreviewToInitialPosition();
            SetPreviewModeChildrenIdle();
        }

        private void CacheDragPreviewInitialPositionIfNeeded()
        {
            if (dragPreviewCursor == null || _hasDragPreviewInitialPosition)
                return;

            _dragPreviewInitialWorldPosition = dragPreviewCursor.position;
            _hasDragPreviewInitialPosition = true;
        }

        private void ResetDragPreviewToInitialPosition()
        {
            if (dragPreviewCursor == null || !_hasDragPreviewInitialPosition)
                return;

            dragPreviewCursor.position = _dragPreviewInitialWorldPosition;
        }

        private void RefreshPreviewModeChildCache()
        {
            if (dragPreviewCursor == null)
                return;

            // When the cache already belongs to this cursor, Find is skipped, so calling this
            // every drag frame costs only a comparison.
            if (_cachedCursorForModeChildren == dragPreviewCursor)
                return;

            _cachedCursorForModeChildren = dragPreviewCursor;
            _cachedIdleMode = dragPreviewCursor.Find(PreviewChildIdleMode);
            _cachedDragMode = dragPreviewCursor.Find(PreviewChildDragMode);
        }

        private void SetPreviewModeChildrenIdle()
        {
            RefreshPreviewModeChildCache();
            if (_cachedIdleMode != null)
                _cachedIdleMode.gameObject.SetActive(true);
            if (_cachedDragMode != null)
                _cachedDragMode.gameObject.SetActive(false);
        }

        private void SetPreviewModeChildrenDrag()
        {
            RefreshPreviewModeChildCache();
            if (_cachedIdleMode != null)
                _cachedIdleMode.gameObject.SetActive(false);
            if (_cachedDragMode != null)
                _cachedDragMode.gameObject.SetActive(true);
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
            // Without a Graphic, the UI raycaster cannot hit this object, and no pointer or drag
            // events arrive. A nearly transparent Image (alpha 0.01) is added to catch them.
            if (GetComponent<Graphic>() != null)
                return;

            var img = gameObject.AddComponent<Image>();
            img.color = new Color(1f, 1f, 1f, 0.01f);
            img.raycastTarget = true;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData == null || dragPreviewCursor == null)
                return;

            // The preview jumps to the press point at pointer down, before the drag threshold is
            // passed.
            dragPreviewCursor.position = eventData.position;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData == null || dragPreviewCursor == null)
                return;

            EnsureBowlCanvasGroup();
            // For the rest of the drag, raycasts pass through the bowl to what lies beneath it.
            _bowlCanvasGroup.blocksRaycasts = false;

            dragPreviewCursor.gameObject.SetActive(true);
            // Becoming the last sibling makes the preview draw over its siblings under the same
            // parent.
            dragPreviewCursor.SetAsLastSibling();
            // The press position, not the current one, keeps the preview where it was placed in
            // OnPointerDown.
            dragPreviewCursor.position = eventData.pressPosition;
            SetPreviewModeChildrenDrag();

            var img = dragPreviewCursor.GetComponent<Image>();
            // This stops the preview under the pointer from catching raycasts, including the drop
            // raycast in OnEndDrag.
            if (img != null)
                img.raycastTarget = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (dragPreviewCursor == null || eventData == null)
                return;

            dragPreviewCursor.position = eventData.position;
            SetPreviewModeChildrenDrag();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // This runs before the null check, so the bowl always gets raycast blocking back and
            // the preview is reset even without event data.
            EnsureBowlCanvasGroup();
            _bowlCanvasGroup.blocksRaycasts = true;

            if (dragPreviewCursor != null)
            {
                ResetDragPreviewToInitialPosition();
                SetPreviewModeChildrenIdle();
            }

            if (eventData == null)
                return;

            var results = new List<RaycastResult>();
            // RaycastAll fills the list with hits sorted front to back. The loop stops at the
            // first slot whose TryAcceptDrop returns true. A slot that is already filled, or that
            // has no Active child, returns false, and the next hit is tried.
            EventSystem.current.RaycastAll(eventData, results);

            for (var i = 0; i < results.Count; i++)
            {
                var go = results[i].gameObject;
                // The parent lookup covers hits on a slot's child graphic, such as its Active
                // visual.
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
