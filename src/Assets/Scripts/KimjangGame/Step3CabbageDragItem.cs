/*
 * Moves a cabbage-leaf UI piece with the pointer and hands the drop to its GameStep_3 owner. At
 * drag start it records its parent, sibling slot and anchored position, then lifts itself onto the
 * root canvas. At drag end, the owner's HandleDrop settles the outcome and can call ReturnToOrigin
 * to restore the recorded placement or MarkConsumedAndLockToDropArea to park the piece, hidden, in
 * a drop area. Once consumed, drags are ignored until ResetState clears the flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace KimjangGame
{
    /// <summary>
    /// 배춧잎 조각 UI 드래그/드롭 처리 컴포넌트.
    /// </summary>
    public sealed class Step3CabbageDragItem : MonoBehaviour,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField, Range(0f, 1f)]
        [Tooltip("PNG 알파 영역 무시용 임계값. 0보다 크면 투명 픽셀은 레이캐스트에서 제외됩니다.")]
        private float alphaHitTestThreshold = 0.1f;

        private RectTransform _rectTransform;
        private CanvasGroup _canvasGroup;
        private Canvas _rootCanvas;
        private GameStep_3 _owner;
        /// <summary>
        /// Placement recorded at each drag start and restored by ReturnToOrigin. It is empty until
        /// the first drag, so ReturnToOrigin does nothing before then.
        /// </summary>
        private Transform _originParent;
        private int _originSiblingIndex;
        private Vector2 _originAnchoredPosition;
        /// <summary>
        /// Set when the piece has been placed. It blocks new drags and makes OnEndDrag skip the
        /// drop.
        /// </summary>
        private bool _isConsumed;

        public bool IsConsumed => _isConsumed;

        public void Configure(GameStep_3 owner, Canvas rootCanvas)
        {
            _owner = owner;
            _rootCanvas = rootCanvas;
            _rectTransform = GetComponent<RectTransform>();
            _canvasGroup = GetComponent<CanvasGroup>();
            if (_canvasGroup == null)
            {
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }

            // Applied only here, so a later change to alphaHitTestThreshold has no effect until
            // Configure runs again.
            ApplyAlphaHitTestThreshold();
        }

        public void ResetState()
        {
            // Undoes the flags set by MarkConsumedAndLockToDropArea. The piece is not reparented
            // or moved, so it stays under the drop area it was locked to.
            _isConsumed = false;
            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = 1f;
                _canvasGroup.blocksRaycasts = true;
            }

            if (TryGetComponent(out Graphic graphic))
            {
                graphic.raycastTarget = true;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_isConsumed || _rectTransform == null || eventData == null)
            {
                return;
            }

            _originParent = _rectTransform.parent;
            _originSiblingIndex = _rectTransform.GetSiblingIndex();
            _originAnchoredPosition = _rectTransform.anchoredPosition;

            if (_rootCanvas != null)
            {
                // Passing true for worldPositionStays keeps the piece where it is on screen. As
                // the newest child of the root canvas, it draws over that canvas's other children
                // while it is carried.
                _rectTransform.SetParent(_rootCanvas.transform, true);
            }

            if (_canvasGroup != null)
            {
                // Lets raycasts pass through the carried piece to whatever lies beneath it.
                _canvasGroup.blocksRaycasts = false;
            }

            SetDragPosition(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_isConsumed || _rectTransform == null || eventData == null)
            {
                return;
            }

            SetDragPosition(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_canvasGroup != null)
            {
                _canvasGroup.blocksRaycasts = true;
            }

            if (_isConsumed)
            {
                return;
            }

            if (_owner != null)
            {
                // With an owner, this method does not snap the piece back; its placement is left
                // entirely to HandleDrop.
                _owner.HandleDrop(this, eventData);
                return;
            }

            // Without an owner, the piece always goes back to where the drag began.
            ReturnToOrigin();
        }

        public void ReturnToOrigin()
        {
            if (_rectTransform == null || _originParent == null)
            {
                return;
            }

            // Passing false for worldPositionStays, then restoring the saved anchoredPosition,
            // brings back the exact local layout instead of keeping the lifted world position.
            _rectTransform.SetParent(_originParent, false);
            _rectTransform.SetSiblingIndex(_originSiblingIndex);
            _rectTransform.anchoredPosition = _originAnchoredPosition;
        }

        public void MarkConsumedAndLockToDropArea(RectTransform dropArea)
        {
            _isConsumed = true;
            if (_rectTransform != null && dropArea != null)
            {
                _rectTransform.SetParent(dropArea, false);
                _rectTransform.anchoredPosition = Vector2.zero;
            }

            if (_canvasGroup != null)
            {
                // Alpha 0 hides the piece. With raycasts off on both the group and its Graphic, it
                // can no longer be hit.
                _canvasGroup.alpha = 0f;
                _canvasGroup.blocksRaycasts = false;
            }

            if (TryGetComponent(out Graphic graphic))
            {
                graphic.raycastTarget = false;
            }
        }

        private void SetDragPosition(PointerEventData eventData)
        {
            Camera cam = eventData.pressEventCamera;
            RectTransform dragParent = _rootCanvas != null ? _rootCanvas.transform as RectTransform : _rectTransform.parent as RectTransform;
            if (dragParent != null)
            {
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(
                        dragParent,
                        eventData.position,
                        cam,
                        out Vector3 worldPoint))
                {
                    _rectTransform.position = worldPoint;
                    return;
                }
            }

            _rectTransform.position = eventData.position;
        }

        private void ApplyAlphaHitTestThreshold()
        {
            if (!TryGetComponent(out Image image))
            {
                return;
            }

            // Example: 0.1 makes the Image ignore hits on pixels whose alpha is below 0.1.
            // Negative values clamp to 0, which keeps every pixel of the rect hittable.
            float threshold = Mathf.Clamp01(alphaHitTestThreshold);
            if (threshold <= 0f)
            {
                image.alphaHitTestMinimumThreshold = 0f;
                return;
            }

            try
            {
                image.alphaHitTestMinimumThreshold = threshold;
            }
            catch (System.InvalidOperationException)
            {
                // Texture Read/Write 비활성 환경에서는 threshold 설정을 건너뜁니다.
                image.alphaHitTestMinimumThreshold = 0f;
            }
        }
    }
}
