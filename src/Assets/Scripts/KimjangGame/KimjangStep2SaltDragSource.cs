/*
 * Lets a salt button be dragged by its RectTransform and always puts it back on release, leaving
 * the result to the owning GameStep_2. Configure must run first; without an owner, every drag is
 * ignored. A drag starts only while the attached Button, if any, is interactable. The item then
 * follows the pointer at a fixed grab offset and draws above its siblings. On release, its sibling
 * order and position are restored, and the owner receives this button's index and the release
 * event through TryProcessSaltDropFromDrag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace KimjangGame
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class KimjangStep2SaltDragSource : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private RectTransform _rectTransform;
        private RectTransform _parentRect;
        private CanvasGroup _canvasGroup;
        private Canvas _rootCanvas;
        private GameStep_2 _owner;
        private int _saltButtonIndex;
        private Button _button;
        private Vector2 _dragStartAnchoredPosition;
        /// <summary>
        /// Offset from the pointer to the item in the parent's local space; keeping it stops the
        /// item from jumping under the pointer.
        /// </summary>
        private Vector2 _grabOffsetAnchored;
        private int _startSiblingIndex;
        private bool _dragging;

        public void Configure(GameStep_2 owner, int saltButtonIndex, Canvas rootCanvas)
        {
            _owner = owner;
            _saltButtonIndex = saltButtonIndex;
            _rootCanvas = rootCanvas;
            _rectTransform = GetComponent<RectTransform>();
            _parentRect = _rectTransform.parent as RectTransform;
            _button = GetComponent<Button>();
            _canvasGroup = GetComponent<CanvasGroup>();
            if (_canvasGroup == null)
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_owner == null || _rectTransform == null || eventData == null)
                return;

            if (_button != null && !_button.interactable)
                return;

            // The parent is read again at each drag start because it may have changed since
            // Configure; the root canvas is used when the parent is not a RectTransform.
            _parentRect = _rectTransform.parent as RectTransform;
            if (_parentRect == null)
                _parentRect = _rootCanvas != null ? _rootCanvas.transform as RectTransform : null;
            if (_parentRect == null)
                return;

            // Turning off raycast blocking lets the pointer reach objects under the dragged item
            // while it moves.
            if (_canvasGroup != null)
                _canvasGroup.blocksRaycasts = false;

            Camera eventCamera = eventData.pressEventCamera;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    _parentRect,
                    eventData.position,
                    eventCamera,
                    out Vector2 pointerLocal))
                return;

            _dragStartAnchoredPosition = _rectTransform.anchoredPosition;
            // Example: an item at (100, 50) grabbed at local point (90, 40) gets offset (10, 10);
            // with the pointer at (200, 40), OnDrag places it at (210, 50).
            _grabOffsetAnchored = _rectTransform.anchoredPosition - pointerLocal;
            _startSiblingIndex = _rectTransform.GetSiblingIndex();
            _rectTransform.SetAsLastSibling();
            _dragging = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || _owner == null || eventData == null || _parentRect == null)
                return;

            if (_button != null && !_button.interactable)
                return;

            Camera eventCamera = eventData.pressEventCamera;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    _parentRect,
                    eventData.position,
                    eventCamera,
                    out Vector2 pointerLocal))
                return;

            _rectTransform.anchoredPosition = pointerLocal + _grabOffsetAnchored;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Raycast blocking is restored even when no drag started, because OnBeginDrag may turn
            // it off before the point conversion fails.
            if (_canvasGroup != null)
                _canvasGroup.blocksRaycasts = true;

            if (_dragging && _rectTransform != null)
            {
                _rectTransform.SetSiblingIndex(_startSiblingIndex);
                _rectTransform.anchoredPosition = _dragStartAnchoredPosition;
            }

            _dragging = false;

            if (_owner == null)
                return;

            // The owner is notified whether or not a drag actually started here; it alone decides
            // whether the release counts.
            _owner.TryProcessSaltDropFromDrag(_saltButtonIndex, eventData);
        }
    }
}
