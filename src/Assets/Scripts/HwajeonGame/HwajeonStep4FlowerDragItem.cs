/*
 * Makes a UI flower draggable and remembers where it belongs. Awake records the starting parent
 * and anchored position, and Configure moves the item back there and caches its components. During
 * a drag the item is moved under the nearest parent Canvas so it draws on top. It also stops
 * blocking raycasts, so the slot under the pointer receives the drop. A slot calls PlaceTo, which
 * marks the drag as placed. Otherwise OnEndDrag returns the item to its parent, sibling index and
 * position from before the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HwajeonGame
{
    public class HwajeonStep4FlowerDragItem : MonoBehaviour,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private RectTransform _rectTransform;
        private Canvas _rootCanvas;
        private CanvasGroup _canvasGroup;

        private Transform _originParent;
        private int _originSiblingIndex;
        private Vector2 _originAnchoredPosition;

        /// <summary>
        /// Set only by PlaceTo. It is reset at the start of every drag, so a placement from an
        /// earlier drag does not stop this one from snapping back.
        /// </summary>
        private bool _droppedOnSlot;
        private Vector2 _initialAnchoredPosition;
        private Transform _initialParent;

        public HwajeonFlowerType _flowerType;
        public Image _flowerImage;

        private void Awake()
        {
            RectTransform rt = GetComponent<RectTransform>();
            _initialAnchoredPosition = rt.anchoredPosition;
            _initialParent = transform.parent;
        }

        public void Configure()
        {
            // Awake()에서 잡은 초기 상태로 되돌린 뒤 드래그 대상 캐시 재설정
            transform.SetParent(_initialParent, false);
            // Both are reset, so each Configure undoes any earlier drag, including one that ended
            // in a slot.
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
            // Configures on demand if a drag starts before the owning step has called Configure.
            if (_rectTransform == null)
            {
                Configure();
            }

            _droppedOnSlot = false;
            _originParent = _rectTransform.parent;
            _originSiblingIndex = _rectTransform.GetSiblingIndex();
            _originAnchoredPosition = _rectTransform.anchoredPosition;

            // 드래그 중 최상단 표시
            if (_rootCanvas != null)
            {
                // The true argument keeps the world position, so the item does not jump when it
                // changes parent.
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
            {
                return;
            }

            // The pointer's screen position is assigned directly as the item's world position.
            _rectTransform.position = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_canvasGroup != null)
            {
                // Raycasts are turned back on first, so the item can be grabbed again whichever
                // branch follows.
                _canvasGroup.blocksRaycasts = true;
            }

            if (_droppedOnSlot || _rectTransform == null || _originParent == null)
            {
                return;
            }

            // 유효 슬롯 밖으로 놓으면 원래 자리로 복귀
            _rectTransform.SetParent(_originParent, false);
            _rectTransform.SetSiblingIndex(_originSiblingIndex);
            _rectTransform.anchoredPosition = _originAnchoredPosition;
        }

        public void PlaceTo(Transform parent)
        {
            if (_rectTransform == null || parent == null)
            {
                return;
            }

            _rectTransform.SetParent(parent, false);
            // Centers the item in its new parent.
            _rectTransform.anchoredPosition = Vector2.zero;
            _droppedOnSlot = true;
        }

        public bool IsOriginFromDropSlot()
        {
            // Checks the origin parent and its ancestors, so a flower nested anywhere under a slot
            // still counts as coming from a slot.
            return _originParent != null && _originParent.GetComponentInParent<HwajeonStep4DropSlot>() != null;
        }
    }
}
