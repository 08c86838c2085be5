/*
 * Makes one item tile inside a cylinder that the player can move in two ways. Clicking two tiles
 * asks GamePlay to swap them, and dragging the top tile of a cylinder drops it onto another
 * cylinder that has room. One static field holds the selection for all slots, so only one tile is
 * selected at a time. A drag runs OnPointerDown, then OnDrag on each pointer move, then
 * OnPointerUp, which either moves the tile with MoveToCylinder or restores the parent and position
 * saved at pointer down. Sprites and display names come from the GamePlay singleton, and clicks,
 * drag starts and drops are refused while it reports IsPaused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace ColorMatchingGame
{
    [System.Serializable]
    public class ItemSlot : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        [Header("UI References")]
        public Image itemImage;
        public Button slotButton;
        
        [Header("Item Settings")]
        public ItemType itemType;
        
        /// <summary>
        /// Set only by Initialize and returned by GetSlotIndex; moving the tile to another cylinder
        /// leaves it unchanged.
        /// </summary>
        private int slotIndex;
        private Cylinder parentCylinder;
        /// <summary>
        /// Static, so it is the single pending selection across every ItemSlot instance; null means
        /// no tile is waiting for a second click.
        /// </summary>
        private static ItemSlot selectedSlot;
        
        // 드래그 관련
        private bool isDragging = false;
        /// <summary>
        /// World position and parent captured when a drag starts, and used by
        /// ReturnToOriginalPosition when a drop is cancelled or rejected.
        /// </summary>
        private Vector3 originalPosition;
        private Transform originalParent;
        private Canvas canvas;
        private RectTransform rectTransform;
        private CanvasGroup canvasGroup;

        // 드래그 중 마우스 아래에 있는 실린더(드롭 타겟) 하이라이트 관리
        private Cylinder lastHighlightedCylinder = null;

        /// <summary>
        /// Caches components before any pointer event arrives. A CanvasGroup is added if missing
        /// because dragging uses it to fade the tile and let raycasts pass through it. If no parent
        /// Canvas exists, any Canvas in the scene becomes the drag surface.
        /// </summary>
        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            
            canvas = GetComponentInParent<Canvas>();
            if (canvas == null)
            {
                canvas = FindObjectOfType<Canvas>();
            }
            
            // 버튼 이벤트 연결
            if (slotButton != null)
            {
                slotButton.onClick.AddListener(OnSlotClicked);
            }
        }

        // 슬롯 위치
        public void Initialize(int index, Cylinder cylinder)
        {
            slotIndex = index;
            parentCylinder = cylinder;
        }

        public void SetItem(ItemType type)
        {
            itemType = type;
            UpdateItemImage();
            UpdateItemTypeText();
        }
        
        /// <summary>
        /// Hides the image and blanks the label but keeps itemType; because IsEmpty reads only the
        /// image state, a cleared slot reports empty.
        /// </summary>
        public void ClearSlot()
        {
            if (itemImage != null)
            {
                itemImage.enabled = false;
            }
            
            TextMeshProUGUI textComponent = GetComponentInChildren<TextMeshProUGUI>();
            if (textComponent != null)
            {
                textComponent.text = "";
            }
        }
        
        /// <summary>
        /// A slot with no image assigned also counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            return itemImage == null || !itemImage.enabled;
        }

        /// <summary>
        /// itemType에 따라 자식(Item_Type_Text_TMP)의 텍스트를 출력
        /// </summary>
        void UpdateItemTypeText()
        {
            TextMeshProUGUI textComponent = GetComponentInChildren<TextMeshProUGUI>();
            if (textComponent != null)
            {
                if (GamePlay.instance != null)
                {
                    // GamePlay에서 itemType에 해당하는 한글 이름을 가져옴
                    textComponent.text = GamePlay.instance.GetItemTypeKoreanName(itemType);
                }
                else
                {
                    textComponent.text = itemType.ToString();
                }
            }
        }
        
        /// <summary>
        /// When no sprite is found the image is disabled, so IsEmpty then returns true even though
        /// itemType is set.
        /// </summary>
        void UpdateItemImage()
        {
            if (itemImage == null)
            {
                return;
            }
            
            Sprite sprite = GetSpriteForItemType(itemType);
            if (sprite != null)
            {
                itemImage.sprite = sprite;
                itemImage.enabled = true;
            }
            else
            {
                Debug.LogWarning($"스프라이트를 찾을 수 없습니다: ItemType.{itemType}. GamePlay의 itemSprites 리스트를 확인하세요.");
                itemImage.enabled = false;
            }
        }
        
        /// <summary>
        /// ItemType에 해당하는 스프라이트를 GamePlay의 itemSprites 리스트에서 가져옵니다.
        /// </summary>
        /// <param name="type">ItemType</param>
        /// <returns>스프라이트 (없으면 null)</returns>
        Sprite GetSpriteForItemType(ItemType type)
        {
            if (GamePlay.instance == null)
            {
                Debug.LogWarning("GamePlay.instance가 null입니다.");
                return null;
            }
            
            if (GamePlay.instance.itemSprites == null || GamePlay.instance.itemSprites.Count == 0)
            {
                Debug.LogWarning("GamePlay의 itemSprites 리스트가 비어있습니다.");
                return null;
            }
            
            // ItemType enum 값을 인덱스로 사용 (0부터 시작)
            int index = (int)type;
            
            // 리스트 범위 확인
            if (index >= 0 && index < GamePlay.instance.itemSprites.Count)
            {
                // The enum value is the list index. With three sprites registered, a type whose
                // value is 3 fails the range check, logs a warning and yields null.
                return GamePlay.instance.itemSprites[index];
            }
            else
            {
                Debug.LogWarning($"ItemType.{type}에 해당하는 스프라이트가 등록되지 않았습니다. (인덱스: {index}, 리스트 크기: {GamePlay.instance.itemSprites.Count})");
                return null;
            }
        }
        
        /// <summary>
        /// Two-click swap: the first click stores this slot in selectedSlot and tints it. A click
        /// on a different slot hands both slots to GamePlay.OnItemSwap and clears the selection.
        /// Clicking the selected slot again only deselects it. Clicks during a drag, without
        /// GamePlay or while paused are ignored and leave any selection in place.
        /// </summary>
        void OnSlotClicked()
        {
            // 드래그 중이면 무시
            if (isDragging)
            {
                return;
            }

            if (GamePlay.instance == null)
            {
                return;
            }

            // 팝업이 떠 있으면 아이템 스왑 불가
            if (GamePlay.instance.IsPaused)
            {
                return;
            }

            // 첫 선택인 경우
            if (selectedSlot == null)
            {
                selectedSlot = this;
                SetSelected(true);
                return;
            }
            
            // 다른 슬롯 클릭인 경우 스왑
            if (selectedSlot != this)
            {
                GamePlay.instance.OnItemSwap(selectedSlot, this);
                selectedSlot.SetSelected(false);
                selectedSlot = null;
                return;
            }

            // 같은 슬롯 클릭인 경우 선택 해제
            selectedSlot.SetSelected(false);
            selectedSlot = null;
        }
        
        /// <summary>
        /// ColorBlock is a struct, so it is copied, edited and assigned back; only normalColor
        /// changes.
        /// </summary>
        void SetSelected(bool isSelected)
        {
            // 선택 상태 시각화 (컬러 틴트)
            if (slotButton != null)
            {
                ColorBlock colors = slotButton.colors;
                colors.normalColor = isSelected ? Color.yellow : Color.white;
                slotButton.colors = colors;
            }
        }
        
        public int GetSlotIndex()
        {
            return slotIndex;
        }
        
        public Cylinder GetParentCylinder()
        {
            return parentCylinder;
        }
        
        /// <summary>
        /// Starts a drag only for the top tile and only when the game is not paused. It saves the
        /// parent and position and fades the tile to 0.6 alpha. It turns off raycast blocking so
        /// the raycasts in FindDropTargetCylinder hit what lies beneath the tile. Then it reparents
        /// the tile to the canvas so it can follow the pointer outside its cylinder.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            // 팝업이 떠 있으면 드래그 시작 불가
            if (GamePlay.instance == null)
            {
                return;
            }
            if (GamePlay.instance.IsPaused)
            {
                return;
            }

            Debug.Log("OnPointerDown");
            Debug.Log("IsDraggable: " + IsDraggable());
            // 최상단아이템만 드래그 가능하도록 체크
            if (!IsDraggable())
            {
                return;
            }
            isDragging = true;
            originalPosition = rectTransform.position;
            originalParent = transform.parent;

            if (canvasGroup != null)
            {
                canvasGroup.alpha = 0.6f;
                canvasGroup.blocksRaycasts = false;
            }

            transform.SetParent(canvas.transform);
        }

        /// <summary>
        /// The last entry of the parent cylinder's slots list is the top tile. A slot with no
        /// cylinder, or whose cylinder has a null or empty list, cannot be dragged.
        /// </summary>
        bool IsDraggable()
        {

            if (parentCylinder == null)
            {
                return false;
            }

            if (parentCylinder.slots == null || parentCylinder.slots.Count == 0)
            {
                return false;
            }

            // 실린더에서 최상단 슬롯만 드래그 가능 (리스트 마지막 = 시각상 맨 위)
            return parentCylinder.slots[parentCylinder.slots.Count - 1] == this;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!isDragging)
            {
                return;
            }

            // The screen point is mapped into the canvas rect with the canvas camera, then
            // converted back to world space and assigned as the tile's position.
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvas.transform as RectTransform,
                eventData.position,
                canvas.worldCamera,
                out localPoint
            );

            rectTransform.position = canvas.transform.TransformPoint(localPoint);

            // 마우스 아래 실린더 찾아서(출발지 제외) 드롭 타겟이면 하이라이트 ON
            Cylinder hitCylinder = FindDropTargetCylinder(eventData.position);
            // The source cylinder is never highlighted, which matches OnPointerUp refusing to drop
            // onto it.
            if (hitCylinder == parentCylinder)
            {
                hitCylinder = null;
            }

            // Highlights change only when the cylinder under the pointer changes, with the old one
            // turned off before the new one is lit, so at most one cylinder is highlighted.
            if (hitCylinder != lastHighlightedCylinder)
            {
                if (lastHighlightedCylinder != null)
                {
                    lastHighlightedCylinder.SetDropTargetHighlight(false);
                }

                lastHighlightedCylinder = hitCylinder;

                if (lastHighlightedCylinder != null)
                {
                    lastHighlightedCylinder.SetDropTargetHighlight(true);
                }
            }
        }

        /// <summary>
        /// Clears the highlight and restores alpha and raycast blocking before anything else, so no
        /// path leaves drag styling behind. While paused the tile goes back to its place. Otherwise
        /// it moves only to a cylinder other than its own that FindDropTargetCylinder reports as
        /// having room.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (!isDragging)
            {
                return;
            }

            isDragging = false;

            // 하이라이트 OFF
            if (lastHighlightedCylinder != null)
            {
                lastHighlightedCylinder.SetDropTargetHighlight(false);
                lastHighlightedCylinder = null;
            }
            
            // CanvasGroup 복원
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 1.0f;
                canvasGroup.blocksRaycasts = true;
            }
            
            // 팝업이 떠 있으면 원위치로 복귀
            if (GamePlay.instance != null && GamePlay.instance.IsPaused)
            {
                ReturnToOriginalPosition();
                return;
            }

            // 레이캐스트로 아래 실린더 찾기
            Cylinder targetCylinder = FindDropTargetCylinder(eventData.position);

            if (targetCylinder != null && targetCylinder != parentCylinder)
            {
                MoveToCylinder(targetCylinder);
                return;
            }
            
            // 원위치로 복귀
            ReturnToOriginalPosition();
        }

        /// <summary>
        /// Raycasts the canvas's GraphicRaycaster at the screen point and checks each hit object,
        /// then its parents, for a Cylinder. The first cylinder with fewer slots than
        /// GameManager.SLOT_COUNT_PER_CYLINDER is returned; a full one is skipped and the next hit
        /// is tried. The dragged tile is still counted in its own cylinder's list, and that
        /// cylinder can be returned, so both callers filter it out. Without a GraphicRaycaster the
        /// result is null.
        /// </summary>
        Cylinder FindDropTargetCylinder(Vector2 screenPosition)
        {
            // Canvas의 GraphicRaycaster를 사용하여 레이캐스트
            GraphicRaycaster raycaster = canvas.GetComponent<GraphicRaycaster>();
            if (raycaster == null)
            {
                return null;
            }
            
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = screenPosition;
            
            System.Collections.Generic.List<RaycastResult> results = 
                new System.Collections.Generic.List<RaycastResult>();
            
            raycaster.Raycast(pointerEventData, results);

            // 레이캐스트 결과에서 Cylinder 찾기 (본인 실린더 포함)
            foreach (var result in results)
            {
                Cylinder cylinder = result.gameObject.GetComponent<Cylinder>();
                if (cylinder == null)
                {
                    cylinder = result.gameObject.GetComponentInParent<Cylinder>();
                }
                if (cylinder != null)
                {
                    // 빈 슬롯이 있으면 이동 가능
                    if (cylinder.slots.Count < GameManager.SLOT_COUNT_PER_CYLINDER)
                    {
                        return cylinder;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Appending to the target's list makes the tile that cylinder's new top, so it can be
        /// dragged again from there. Both lists are updated before OnSlotMoved and
        /// CheckWinCondition run, and OnStageClear is called only when the win check returns true.
        /// </summary>
        void MoveToCylinder(Cylinder targetCylinder)
        {
            if (GamePlay.instance == null)
            {
                return;
            }

            // 원래 실린더에서 제거
            if (parentCylinder != null && parentCylinder.slots.Contains(this))
            {
                parentCylinder.slots.Remove(this);
            }

            // 새 실린더에 추가
            parentCylinder = targetCylinder;
            targetCylinder.slots.Add(this);

            // 시각적 위치 갱신 (LayoutGroup 재계산 유도)
            transform.SetParent(targetCylinder.slotContainer);
            transform.SetAsLastSibling();  // 새 위치 기준 맨위에 두어 상위 이동이 자연스럽게 보이도록
            // Zeroing the anchored position removes the offset left over from dragging.
            rectTransform.anchoredPosition = Vector2.zero;

            // GamePlay에 이동 알림
            GamePlay.instance.OnSlotMoved(this, targetCylinder);

            // 이동 후 성공 여부 확인
            if (GamePlay.instance.CheckWinCondition())
            {
                GamePlay.instance.OnStageClear();
            }
        }

        /// <summary>
        /// The parent is restored first, then the world position saved at drag start.
        /// </summary>
        void ReturnToOriginalPosition()
        {
            transform.SetParent(originalParent);
            rectTransform.position = originalPosition;
        }
    }
}
