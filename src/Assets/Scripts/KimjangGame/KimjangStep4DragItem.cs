/*
 * Makes a UI item draggable on the root canvas and returns it to where the drag began, unless a
 * drop slot has placed it first. Awake records the starting parent and position, and Configure
 * restores them. OnBeginDrag saves the current origin and lifts the item onto the root canvas. A
 * KimjangStep4DropSlot's OnDrop calls PlaceTo, which sets a flag that OnEndDrag reads to skip the
 * return; this works because the event system delivers the drop before the end of the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace KimjangGame
{
    public class KimjangStep4DragItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private RectTransform _rectTransform;
        private Canvas _rootCanvas;
        private CanvasGroup _canvasGroup;
        private Transform _originParent;
        private int _originSiblingIndex;
        private Vector2 _originAnchoredPosition;
        private bool _droppedOnSlot;

        public Image _itemImage;

        /// <summary>
        /// Taken in Awake, so Configure always resets the item to where it stood when the object
        /// first awoke, not to where it was last.
        /// </summary>
        Vector2 _initialAnchoredPosition;
        Transform _initialParent;

        private void Awake()
        {
            _initialAnchoredPosition = GetComponent<RectTransform>().anchoredPosition;
            _initialParent = transform.parent;
            _itemImage = GetComponent<Image>();
        }
        public void Configure()
        {
            transform.SetParent(_initialParent, false);
            GetComponent<RectTransform>().anchoredPosition = _initialAnchoredPosition;
            
            _rectTransform = GetComponent<RectTransform>();
            _rootCanvas = GetComponentInParent<Canvas>();
            _canvasGroup = GetComponent<CanvasGroup>();
            if (_canvasGroup == null)
            {
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_rectTransform == null)
            {
                // Lazy setup for an item dragged before Configure was called.
                Configure();
            }

            _droppedOnSlot = false;
            _originParent = _rectTransform.parent;
            _originSiblingIndex = _rectTransform.GetSiblingIndex();
            _originAnchoredPosition = _rectTransform.anchoredPosition;

            if (_rootCanvas != null)
            {
                // Reparenting while keeping the world position lifts the item out of its container
                // without a visible jump.
                _rectTransform.SetParent(_rootCanvas.transform, true);
            }

            if (_canvasGroup != null)
            {
                _canvasGroup.blocksRaycasts = false;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_rectTransform == null)
                return;

            // Screen coordinates are used directly as the world position, which matches the
            // pointer on a Screen Space Overlay canvas.
            _rectTransform.position = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_canvasGroup != null)
            {
                _canvasGroup.blocksRaycasts = true;
            }

            if (_droppedOnSlot || _rectTransform == null || _originParent == null)
                return;

            _rectTransform.SetParent(_originParent, false);
            _rectTransform.SetSiblingIndex(_originSiblingIndex);
            _rectTransform.anchoredPosition = _originAnchoredPosition;
        }

        // 아이템 하나로 새 슬롯에 이동
        public void PlaceTo(Transform parent)
        {
            if (_rectTransform == null || parent == null)
                return;

            // Snaps the item to the slot's anchored origin with zero offset.
            _rectTransform.SetParent(parent, false);
            _rectTransform.anchoredPosition = Vector2.zero;
            _droppedOnSlot = true;
        }

        public bool IsOriginFromDropSlot()
        {
            // GetComponentInParent also checks the origin itself, so an origin that is a slot and
            // one that lies inside a slot both count.
            return _originParent != null && _originParent.GetComponentInParent<KimjangStep4DropSlot>() != null;
        }
    }
}
