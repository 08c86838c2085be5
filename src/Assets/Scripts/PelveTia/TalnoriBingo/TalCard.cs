/*
 * Lets a hand card be dragged across the UI and dropped onto a bingo cell. On drag start it
 * records its slot, stops blocking raycasts and reparents itself to the root canvas; OnDrag then
 * follows the pointer in that canvas's space. On drop it raycasts for a BingoCell and asks the
 * game to accept the placement. On success the container returns and refills the card; otherwise
 * the card snaps back via ReturnToSlot. Update is a fallback that returns the card once no button
 * or touch is held while it is still marked as dragging.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace PelveTia.TalnoriBingo
{
    /// <summary>
    /// 게임방 하단에 표시되는 드래그 가능한 탈 카드.
    /// 빙고판의 빈칸(BingoCell) 위에 드롭하면 BingoGamePlay에 넘기고,
    /// 같은 컨테이너 슬롯으로 복귀한 뒤 TalCardContainer가 새 탈로 교체한다.
    /// </summary>
    public class TalCard : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Header("참조")]
        public BingoGamePlay gamePlay;
        public BingoCard bingoCard;
        public TalCardContainer container;

        [Header("UI")]
        public Image iconImage;
        /// <summary>
        /// Fetched from this object in Awake; when absent, the raycast toggling during a drag is
        /// skipped.
        /// </summary>
        [Tooltip("드래그 중 레이캐스트 차단 해제용. 비면 같은 오브젝트에서 가져옴")]
        private CanvasGroup canvasGroup;

        [Header("탈 타입")]
        [Tooltip("0~6=일반 탈, 7=다롱이(조커). 게임 중에는 컨테이너가 덮어씀.")]
        [SerializeField] private int _talTypeId;

        private RectTransform _rectTransform;
        private Transform _slotParent;
        private Vector2 _slotAnchoredPosition;
        private int _slotSiblingIndex;
        private Canvas _rootCanvas;
        private RectTransform _dragParent;
        private bool _isDragging;

        void Awake()
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }

            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
        }

        /// <summary>
        /// 카드의 탈 데이터와 스프라이트를 설정.
        /// 컨테이너에서 리필할 때 호출.
        /// </summary>
        public void SetTalType(int talTypeId, Sprite sprite)
        {
            _talTypeId = talTypeId;

            if (iconImage != null)
            {
                iconImage.enabled = true;
                iconImage.sprite = sprite;
            }

            // The label is looked up including inactive children, so a hidden name text is still
            // updated.
            TextMeshProUGUI label = GetComponentInChildren<TextMeshProUGUI>(true);
            if (label != null)
            {
                label.text = TalDef.GetTalName(talTypeId);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }

            // Parent, sibling index and anchored position are captured before reparenting, since
            // ReturnToSlot needs all three to put the card back in place.
            _slotParent = transform.parent;
            _slotAnchoredPosition = _rectTransform.anchoredPosition;
            _slotSiblingIndex = transform.GetSiblingIndex();

            if (canvasGroup != null)
            {
                canvasGroup.blocksRaycasts = false;
            }

            _rootCanvas = GetComponentInParent<Canvas>()?.rootCanvas;
            if (_rootCanvas != null)
            {
                // Moving under the root canvas with world position kept draws the card above other
                // UI without a jump; with no canvas, _dragParent stays null and OnDrag does
                // nothing.
                transform.SetParent(_rootCanvas.transform, true);
                _dragParent = _rootCanvas.transform as RectTransform;
            }
            else
            {
                _dragParent = null;
            }

            _isDragging = true;
        }

        void Update()
        {
            if (!_isDragging)
            {
                return;
            }

            // Any touch or a held left mouse button counts as an ongoing drag.
            if (IsPointerDown())
            {
                return;
            }

            // Nothing is held, yet OnEndDrag has not cleared the flag, so the card restores
            // raycasts and returns itself to the slot.
            _isDragging = false;
            if (canvasGroup != null)
            {
                canvasGroup.blocksRaycasts = true;
            }
            ReturnToSlot();
        }

        private static bool IsPointerDown()
        {
            if (Input.touchCount > 0)
            {
                return true;
            }

            return Input.GetMouseButton(0);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_rectTransform == null || _dragParent == null)
            {
                return;
            }

            Vector2 localPoint;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _dragParent,
                eventData.position,
                eventData.pressEventCamera,
                out localPoint))
            {
                // localPoint is in the root canvas's rect space, so setting localPosition puts the
                // card's pivot under the pointer.
                _rectTransform.localPosition = localPoint;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _isDragging = false;

            if (canvasGroup != null)
            {
                canvasGroup.blocksRaycasts = true;
            }

            BingoCell cell = GetCellUnderPointer(eventData.position);
            // A drop counts only on an empty cell with both the bingo card and the game play
            // linked; any other case falls through to ReturnToSlot.
            if (cell != null && !cell.IsFilled && bingoCard != null && gamePlay != null)
            {
                int cellIndex = bingoCard.GetCellIndex(cell);
                bool bingoLineCompleted;
                // A negative index means the cell is not on this bingo card, and a false return
                // from NotifyCardPlaced rejects the placement; both fall through to ReturnToSlot.
                // The out flag tells the container whether a line was completed.
                if (cellIndex >= 0 &&
                    gamePlay.NotifyCardPlaced(cellIndex, _talTypeId, out bingoLineCompleted))
                {
                    if (container != null)
                    {
                        container.ReplaceCardAndReturnToSlot(this, bingoLineCompleted);
                    }
                    return;
                }
            }

            // 실패(잘못된 곳/진행 중 아님) → 제자리로 복귀
            ReturnToSlot();
        }

        // TalCardContainer.ReplaceCardAndReturnToSlot()에서도 호출하므로 public
        public void ReturnToSlot()
        {
            if (_slotParent != null && _rectTransform != null)
            {
                // Reparenting with world position kept, then restoring sibling index and
                // anchoredPosition, puts the card where it sat before the drag. Before any drag,
                // _slotParent is null and this does nothing.
                transform.SetParent(_slotParent, true);
                transform.SetSiblingIndex(_slotSiblingIndex);
                _rectTransform.anchoredPosition = _slotAnchoredPosition;
            }
        }

        private static BingoCell GetCellUnderPointer(Vector2 screenPosition)
        {
            PointerEventData pointerData = new PointerEventData(EventSystem.current)
            {
                position = screenPosition
            };

            System.Collections.Generic.List<RaycastResult> results = new System.Collections.Generic.List<RaycastResult>();
            // Results arrive sorted front to back, and the first object carrying a BingoCell wins.
            // Only the hit object itself is checked, not its parents.
            EventSystem.current.RaycastAll(pointerData, results);

            foreach (RaycastResult result in results)
            {
                BingoCell cell = result.gameObject.GetComponent<BingoCell>();
                if (cell != null)
                {
                    return cell;
                }
            }
            return null;
        }
    }
}
