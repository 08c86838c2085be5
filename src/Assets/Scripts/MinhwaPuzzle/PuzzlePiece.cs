/*
 * A UI puzzle piece that the player drags from a pool onto a board of slots. Setup must run first:
 * it stores the board, canvas, pool and drag-area anchors, then clones the slot under the piece to
 * get its picture and number label. Pointer-down raises the piece in draw order. Begin-drag frees
 * any slot it held, records where it should return, and records the pointer offset. Drag follows
 * the pointer inside the drag area. End-drag snaps the piece to the nearest free slot or sends it
 * back, keeping the board's filled-slot flags in step.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace MinhwaPuzzle
{
    /// <summary>
    /// 퍼즐 조각 스크립트
    /// 하단 조각 풀에서 드래그하여 퍼즐판 슬롯에 배치
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public class PuzzlePiece : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Header("조각 정보")]
        public int pieceIndex;
        
        [Tooltip("임시 인덱스 표기용. 하위 라벨(TextMeshProUGUI) 할당")]
        public TextMeshProUGUI indexLabel;
        
        // 컴포넌트
        private RectTransform rectTransform;
        private Canvas canvas;
        private CanvasGroup canvasGroup;
        private PuzzleBoard board;
        
        // 드래그 관련
        private Vector2 dragOffset;
        /// <summary>
        /// True only while the piece sits in a slot; currentSlotIndex is that slot, or -1 when the
        /// piece is in none.
        /// </summary>
        private bool isPlaced = false;
        public bool isInCorrectPosition = false;
        private int currentSlotIndex = -1;
        
        // 원래 부모와 위치 저장 (되돌리기용)
        private Transform originalParent;
        private int originalSiblingIndex;
        /// <summary>
        /// The pool and the two drag-area anchors are optional; when null, return falls back to the
        /// current parent and dragging is unclamped.
        /// </summary>
        private RectTransform piecePoolRoot;
        private RectTransform dragAreaLeftTop;
        private RectTransform dragAreaRightBottom;
        private Vector3 beginDragWorldPosition;
        /// <summary>
        /// Slot the piece was lifted from during the current drag, or -1 if it came from the pool.
        /// </summary>
        private int returnToSlotIndex = -1;

        public int PieceIndex => pieceIndex;
        public bool IsPlaced => isPlaced;
        public bool IsInCorrectPosition => isInCorrectPosition;
        public Image pieceImage;
        public void Setup(int index, RectTransform slotRect, PuzzleBoard puzzleBoard, Canvas rootCanvas, RectTransform poolRoot = null, RectTransform leftTopAnchor = null, RectTransform rightBottomAnchor = null)
        {
            gameObject.name = $"Piece_{index}";
            pieceIndex = index;
            board = puzzleBoard;
            canvas = rootCanvas;
            piecePoolRoot = poolRoot;
            dragAreaLeftTop = leftTopAnchor;
            dragAreaRightBottom = rightBottomAnchor;
            
            // 디버그용 인덱스 텍스트 표기
            if (indexLabel != null)
            {
                indexLabel.text = index.ToString();
                indexLabel.color = Color.white;
            }
            
            // 슬롯을 자식으로 복제하여 조각에 배치 (슬롯과 동일한 크기/위치 기준으로 퍼즐 표시)
            if (slotRect == null)
            {
                // Without a slot to clone there is no picture, so setup stops here, before the
                // CanvasGroup, RectTransform and original parent are cached.
                Debug.LogWarning($"[PuzzlePiece] Setup: slotRect이 없습니다. index={index}");
                return;
            }

            GameObject slotClone = Instantiate(slotRect.gameObject, this.transform, false);
            slotClone.name = $"{slotRect.name}_Clone_{index}";

            RectTransform cloneRect = slotClone.GetComponent<RectTransform>();
            if (cloneRect != null)
            {
                // 슬롯 복제본을 조각의 중심에 배치
                cloneRect.localPosition = Vector3.zero;
                cloneRect.localRotation = Quaternion.identity;
                cloneRect.localScale = Vector3.one;

                // The clone must have children named exactly "PuzzleSlot_Image" and
                // "PuzzleSlot_Num"; the piece's visible picture and tint come from that image.
                pieceImage = cloneRect.Find("PuzzleSlot_Image").GetComponent<Image>();
                pieceImage.enabled = true;
                
                // The serialized label is replaced by the clone's number label and hidden, so
                // later color changes act on this hidden label.
                indexLabel = cloneRect.Find("PuzzleSlot_Num").GetComponent<TextMeshProUGUI>();
                indexLabel.enabled = false;
            }

            // CanvasGroup 설정
            if (GetComponent<CanvasGroup>() == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            else
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }

            rectTransform = GetComponent<RectTransform>();

            // 초기화는 한 번만
            isPlaced = false;
            isInCorrectPosition = false;
            currentSlotIndex = -1;
            // The parent at setup time becomes the return target until a drag records a new one.
            originalParent = this.transform.parent;
            originalSiblingIndex = this.transform.GetSiblingIndex();
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            if (board == null)
            {
                return;
            }

            if (isPlaced)
            {
                // 배치된 조각: 드래그 시작 시 부모를 PuzzleBoard로 변경하여 최상단에 표시
                this.transform.SetParent(board.transform, true);
                // worldPositionStays keeps the piece where it is on screen, and the last sibling
                // index makes it draw above the slots.
                this.transform.SetSiblingIndex(board.transform.childCount - 1);
            }
            else
            {
                // 배치되지 않은 조각: 부모 순서에서 최상단으로 이동
                if (transform.parent != null)
                {
                    transform.SetSiblingIndex(transform.parent.childCount - 1);
                }
            }
        }

        /// <summary>
        /// 드래그 시작
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (board == null)
            {
                return;
            }

            // 드래그 시작 시 현재 월드 위치 저장 (허용 범위 밖이면 복원할 때 사용)
            beginDragWorldPosition = rectTransform.position;

            if (isPlaced)
            {
                // The old slot is marked empty before the drop is tested. Dropping back on that
                // same slot therefore counts as free and snaps it there again.
                returnToSlotIndex = currentSlotIndex;
                board.SetSlotFilled(currentSlotIndex, false);
                currentSlotIndex = -1;
                isPlaced = false;
                isInCorrectPosition = false;

                if (indexLabel != null)
                {
                    indexLabel.color = Color.white;
                }

                Image img = GetComponent<Image>();
                if (img != null)
                {
                    img.raycastTarget = true;
                }

                // 되돌아갈 부모는 조각 풀(없으면 현재 부모), 드래그 중에는 퍼즐보드로 이동
                originalParent = piecePoolRoot != null ? piecePoolRoot : transform.parent;
                // With a pool, the piece is queued at the pool's end; otherwise it returns to the
                // parent it was lifted from.
                originalSiblingIndex = piecePoolRoot != null ? piecePoolRoot.childCount : transform.GetSiblingIndex();
                this.transform.SetParent(board.transform, true);
                this.transform.SetSiblingIndex(board.transform.childCount - 1);
            }
            else
            {
                returnToSlotIndex = -1;
                // 원래 부모/위치 저장
                originalParent = transform.parent;
                originalSiblingIndex = transform.GetSiblingIndex();
                if (originalParent != null)
                {
                    transform.SetSiblingIndex(originalParent.childCount - 1);
                }
            }

            // A Screen Space Overlay canvas has no world camera, and the press camera is then
            // null, which the RectTransformUtility conversions accept.
            Camera cam = canvas != null && canvas.worldCamera != null ? canvas.worldCamera : eventData.pressEventCamera;
            RectTransform canvasRect = canvas != null ? canvas.transform as RectTransform : null;
            if (canvasRect != null && RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvasRect, eventData.position, cam, out Vector2 localPoint))
            {
                Vector2 currentLocalPos = canvasRect.InverseTransformPoint(rectTransform.position);
                // Offset keeps the grab point fixed under the pointer: a piece centred at local
                // (100,50) grabbed at (90,40) gives (10,10), and OnDrag adds it back each frame.
                dragOffset = currentLocalPos - localPoint;
            }
            else
            {
                dragOffset = Vector2.zero;
            }

            if (canvasGroup != null)
            {
                // Turning raycast blocking off lets raycasts reach whatever is under the dragged
                // piece; OnEndDrag turns it back on before any early return.
                canvasGroup.blocksRaycasts = false;
            }
        }

        /// <summary>
        /// 드래그 중
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (board == null)
            {
                return;
            }

            if (canvas == null)
            {
                return;
            }

            RectTransform canvasRect = canvas.transform as RectTransform;
            Camera cam = canvas.worldCamera != null ? canvas.worldCamera : eventData.pressEventCamera;

            // 마우스/터치 위치를 월드 좌표로 변환
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvasRect, eventData.position, cam, out Vector2 localPoint))
            {
                return;
            }

            Vector2 targetLocalPoint = localPoint + dragOffset;
            Vector3 worldPos = canvas.transform.TransformPoint(targetLocalPoint);

            // 드래그 허용 범위(DragAreaLeftTop ~ DragAreaRightBottom) 내로 제한
            if (dragAreaLeftTop != null && dragAreaRightBottom != null)
            {
                // Min/max make the clamp work whichever corner each anchor actually sits in.
                float left = Mathf.Min(dragAreaLeftTop.position.x, dragAreaRightBottom.position.x);
                float right = Mathf.Max(dragAreaLeftTop.position.x, dragAreaRightBottom.position.x);
                float bottom = Mathf.Min(dragAreaLeftTop.position.y, dragAreaRightBottom.position.y);
                float top = Mathf.Max(dragAreaLeftTop.position.y, dragAreaRightBottom.position.y);

                // rect는 로컬 크기(sizeDelta와 동일). 월드 스케일 반영해 실제 크기 계산
                Vector2 halfSize = rectTransform.rect.size * 0.5f;
                halfSize.x *= Mathf.Abs(transform.lossyScale.x);
                halfSize.y *= Mathf.Abs(transform.lossyScale.y);
                // 피스가 드래그 영역을 벗어나지 않도록 clamp (경계 완전 도달 허용)
                worldPos.x = Mathf.Clamp(worldPos.x, left + halfSize.x, right - halfSize.x);
                worldPos.y = Mathf.Clamp(worldPos.y, bottom + halfSize.y, top - halfSize.y);
            }

            rectTransform.position = worldPos;
        }

        /// <summary>
        /// 드래그 종료
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (canvasGroup != null)
            {
                canvasGroup.blocksRaycasts = true;
            }

            if (board == null)
            {
                return;
            }

            Camera cam = canvas != null && canvas.worldCamera != null ? canvas.worldCamera : eventData.pressEventCamera;

            // 퍼즐판 위에 없으면 원래 위치로 복귀
            if (!board.IsPointOnBoard(eventData.position, cam))
            {
                ReturnToOriginalParent();
                return;
            }

            // 가장 가까운 슬롯 찾기 (드롭 지점 기준)
            int nearestSlotIndex = board.GetNearestSlotIndex(eventData.position, cam);

            // 이미 채워져 있는 슬롯이면
            if (board.IsSlotFilled(nearestSlotIndex))
            {
                // A piece lifted from a slot goes back to that slot; one from the pool goes back
                // to the pool.
                if (returnToSlotIndex >= 0)
                {
                    // 배치됐던 피스가 다른 슬롯에 배치되지 않으면 원래 슬롯으로 복귀
                    SnapToSlot(returnToSlotIndex);
                }
                else
                {
                    // 드래그한 조각을 원래 부모와 위치로 되돌림
                    ReturnToOriginalParent();
                    // Restores the exact world position held when the drag began, after
                    // reparenting.
                    rectTransform.position = beginDragWorldPosition;
                }
                returnToSlotIndex = -1;
            }
            else
            {
                // The slot is free here; SnapToSlot marks it filled and decides correctness.
                SnapToSlot(nearestSlotIndex);
            }
        }

        /// <summary>
        /// 슬롯에 배치
        /// </summary>
        private void SnapToSlot(int slotIndex)
        {
            RectTransform slotRect = board.GetSlotRect(slotIndex);
            if (slotRect == null)
            {
                ReturnToOriginalParent();
                return;
            }

            // The anchor, pivot and position set below override the kept world position, centring
            // the piece in the slot at the slot's size and unit scale.
            this.transform.SetParent(slotRect);

            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.sizeDelta = slotRect.rect.size;
            rectTransform.localScale = Vector3.one;

            currentSlotIndex = slotIndex;
            isPlaced = true;
            // Correct only when the slot index equals the piece index, e.g. piece 3 in slot 3.
            isInCorrectPosition = (slotIndex == pieceIndex);

            board.SetSlotFilled(slotIndex, true);

            if (indexLabel != null)
            {
                indexLabel.color = isInCorrectPosition ? Color.white : Color.grey;
            }

            // Wrong placements are dimmed to light grey (217) and right ones stay white.
            pieceImage.color = isInCorrectPosition ? Color.white : new Color32(217, 217, 217, 255);

            Image img = GetComponent<Image>();
            if (img != null)
            {
                img.raycastTarget = true;
            }

            Debug.Log($"[PuzzlePiece] SnapToSlot piece={pieceIndex} → parent={slotRect.name} " +
                      $"slotIndex={slotIndex} isInCorrectPosition={isInCorrectPosition}");
        }

        /// <summary>
        /// 원래 부모 및 위치로 되돌림
        /// </summary>
        private void ReturnToOriginalParent()
        {
            if (originalParent != null)
            {
                transform.SetParent(originalParent, true);
                // The piece always goes to the end of its parent's children. Scale is reset
                // because reparenting with worldPositionStays adjusts local scale to the old
                // parent's world scale. If originalParent is null, the piece stays where it was
                // dropped.
                transform.SetSiblingIndex(originalParent.childCount - 1);
                transform.localScale = Vector3.one;


                pieceImage.color = Color.white;
            }
        }
    }
}
