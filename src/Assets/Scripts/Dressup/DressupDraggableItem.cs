/*
 * Lets a UI inventory item be dragged with the pointer and, on release, either handed to a doll
 * drop zone under the pointer or sent back. On begin-drag it records its parent, sibling index and
 * anchored position, frees any slot it still occupies, and moves itself to the root canvas. It
 * then stops blocking raycasts so the raycast at end-drag sees what lies beneath. If no zone's
 * TryPlaceFromDrag accepts it, the item returns to where the drag began, or to its cached palette
 * home when it started in a slot and is released over the palette. Being placed or not switches
 * between the item's own image and a child image, and changes the alpha hit-test threshold.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dressup
{
    /// <summary>
    /// 인벤토리 아이템 드래그. 오버레이에서 드래그하고, 인물 드롭존에만 레이어로 참조 부착합니다.
    /// 배지는 드롭존에 배치된 기물에만 표시합니다.
    /// 드롭존 밖에서 놓으면 드래그 시작 부모(모자이·소지품 2번째 장 목록 또는 팔레트 홈)로 복귀합니다.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class DressupDraggableItem : MonoBehaviour,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// First child Image found by ResolveForDropzoneImage, enabled only while the item sits in
        /// a slot; when it is null, ApplyPlacedOnDollVisuals does nothing at all.
        /// </summary>
        private Image forDropzoneImage;
        private Image defaultImage;

        [Tooltip("헤어 / 상의 / 하의 / 액세서리 등")]
        public DressupCategory category;

        [Tooltip("액세서리 세부 분류 — 기본 / 부채 / 기타")]
        public DressupSubCategory subCategory;

        [Tooltip("기획 표 번호 (예: g-3, f-1). 인스펙터에서 직접 설정합니다.")]
        public string itemId;

        [Tooltip("비우면 같은 오브젝트의 Image")]
        [SerializeField]
        private Image graphicForAlphaHitTest;

        [Tooltip("비우면 첫 번째 자식을 드래그 중 선택 이펙트로 사용")]
        [SerializeField]
        private GameObject selectEffect;

        /// <summary>
        /// Shared by every instance and cleared before each RaycastAll, so end-drag reuses one list
        /// instead of allocating; 16 is only the starting capacity.
        /// </summary>
        private static readonly System.Collections.Generic.List<RaycastResult> RaycastScratch =
            new System.Collections.Generic.List<RaycastResult>(16);

        private RectTransform _rectTransform;
        private Canvas _rootCanvas;
        private CanvasGroup _canvasGroup;

        /// <summary>
        /// Snapshot taken in OnBeginDrag; ReturnToOrigin restores parent, sibling index and
        /// anchored position from it.
        /// </summary>
        private Transform _originParent;
        private int _originSiblingIndex;
        private Vector2 _originAnchoredPosition;

        // 옷장 원위치(팔레트·토글 오브젝트) — 드롭존 밖으로 돌려보낼 때 사용
        private Vector2 _paletteHomeAnchoredPosition;
        /// <summary>
        /// Filled in Awake, and filled again lazily wherever it is found null.
        /// </summary>
        private Transform _paletteHomeParent;
        private int _paletteHomeSiblingIndex;

        private bool _placedOnDoll;

        /// <summary>드래그 직전 드롭 슬롯에 있었는지 (드롭존 밖 놓음 → 옷장 복귀 vs 슬롯 원위치)</summary>
        private bool _dragStartedFromDollSlot;

        /// <summary>
        /// Needs both the flag and a slot reference; OnBeginDrag clears the flag first, so an item
        /// being dragged reports false.
        /// </summary>
        public bool IsOnDoll => _placedOnDoll && _attachedSlot != null;

        public DressupLayerSlot AttachedSlot => _attachedSlot;
        private DressupLayerSlot _attachedSlot;
        /// <summary>
        /// Threshold used off the doll; while placed the threshold is set to 0 instead.
        /// </summary>
        private float alphaHitTestMinimumThreshold = 0.01f;

        private void Awake()
        {

            // An empty id is only logged; the Trim below keeps a null id null rather than
            // throwing.
            if (string.IsNullOrEmpty(this.itemId))
            {
                Debug.Log("itemId is empty: " + this.gameObject.name + " " + this.category.ToString() + " " + this.subCategory.ToString());
            }

            this.itemId = this.itemId?.Trim();

            defaultImage = GetComponent<Image>();


            ResolveForDropzoneImage();

            _rectTransform = GetComponent<RectTransform>();


            // Whatever parent and position the item has at Awake becomes its palette home, so call
            // CachePaletteHome again after moving it there later.
            CachePaletteHome();

            // With no effect assigned, the first child is taken.
            if (selectEffect == null && transform.childCount > 0)
            {
                selectEffect = transform.GetChild(0).gameObject;
            }

            SetSelectEffectActive(false);

            ConfigureAlphaHitTest(false);
        }

        private void OnEnable()
        {
            SetSelectEffectActive(false);
            ConfigureAlphaHitTest(false);
        }

        /// <summary>레벨 연출로 숨겼다가 다시 표시할 때 옷장 원위치를 다시 잡습니다.</summary>
        public void CachePaletteHome()
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }

            _paletteHomeParent = _rectTransform.parent;
            _paletteHomeSiblingIndex = _rectTransform.GetSiblingIndex();
            _paletteHomeAnchoredPosition = _rectTransform.anchoredPosition;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _placedOnDoll = false;

            // The origin must be captured before the SetParent to the canvas below, or parent and
            // anchored position would describe the canvas instead.
            _originParent = _rectTransform.parent;
            _originSiblingIndex = _rectTransform.GetSiblingIndex();
            _originAnchoredPosition = _rectTransform.anchoredPosition;
            _dragStartedFromDollSlot = IsOriginFromDollSlot();

            // The slot is cleared only if this item is still its occupant, so a slot already taken
            // by another item is left alone.
            if (_attachedSlot != null && _attachedSlot.Occupant == this)
            {
                _attachedSlot.ClearOccupant();
                _attachedSlot = null;
            }

            if (_rootCanvas == null)
            {
                _rootCanvas = GetComponentInParent<Canvas>();
            }

            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
                if (_canvasGroup == null)
                {
                    // Added on demand so blocksRaycasts can be switched off during the drag.
                    _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                }
            }

            if (_rootCanvas != null)
            {
                // worldPositionStays true keeps the item at the same screen spot, and as the
                // canvas's last child it draws above the rest of the UI.
                _rectTransform.SetParent(_rootCanvas.transform, true);
            }

            // Without this the end-drag raycast would hit the dragged item itself before anything
            // under it.
            _canvasGroup.blocksRaycasts = false;
            SetSelectEffectActive(true);
            ApplyPlacedOnDollVisuals(false);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_rectTransform != null && eventData != null)
            {
                // Copies the screen pointer position straight into the world position, which lines
                // up with the pointer on a Screen Space Overlay canvas.
                _rectTransform.position = eventData.position;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            bool droppedOnDollDropZone = false;

            if (eventData != null && EventSystem.current != null)
            {
                RaycastScratch.Clear();
                // Results come sorted front to back; GetComponentInParent lets a hit on any child
                // of a zone count, and the first zone that accepts wins.
                EventSystem.current.RaycastAll(eventData, RaycastScratch);
                for (int i = 0; i < RaycastScratch.Count; i++)
                {
                    DressupDollDropZone zone = RaycastScratch[i].gameObject.GetComponentInParent<DressupDollDropZone>();
                    if (zone != null && zone.TryPlaceFromDrag(this))
                    {
                        droppedOnDollDropZone = true;
                        break;
                    }
                }
            }

            if (_canvasGroup != null)
            {
                // Restored on every end-drag, placed or not, so the item can be picked up again.
                _canvasGroup.blocksRaycasts = true;
            }

            SetSelectEffectActive(false);

            if (!droppedOnDollDropZone)
            {
                // Example: dragged off a slot and released over the palette grid, it goes to
                // palette home; released elsewhere, or dragged from the palette, it goes back to
                // its origin, which re-enters the slot it came from.
                if (_dragStartedFromDollSlot && IsPointerOverPaletteHome(eventData))
                {
                    ReturnToPaletteHome();
                }
                else
                {
                    ReturnToOrigin();
                }
            }

            // Cleared so the flag cannot leak into the next drag.
            _dragStartedFromDollSlot = false;
        }

        /// <summary>옷장 그리드(또는 토글 패널) 영역 위에 포인터가 있는지 판별합니다.</summary>
        private bool IsPointerOverPaletteHome(PointerEventData eventData)
        {
            if (eventData == null)
            {
                return false;
            }

            if (_paletteHomeParent == null)
            {
                CachePaletteHome();
            }

            // Still null after recaching means the item has no parent at all.
            if (_paletteHomeParent == null)
            {
                return false;
            }

            RectTransform paletteRect = _paletteHomeParent as RectTransform;
            if (paletteRect == null)
            {
                return false;
            }

            // RectangleContainsScreenPoint expects a null camera for an overlay canvas, so the
            // press camera is dropped in that case.
            Camera uiCamera = eventData.pressEventCamera;
            Canvas paletteCanvas = paletteRect.GetComponentInParent<Canvas>();
            if (paletteCanvas != null
                && paletteCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                uiCamera = null;
            }

            return RectTransformUtility.RectangleContainsScreenPoint(
                paletteRect,
                eventData.position,
                uiCamera);
        }

        /// <summary>드롭존 레이어 슬롯에 고정(비례 맞춤 + 센터)합니다.</summary>
        public void AttachToLayerSlot(DressupLayerSlot slot)
        {
            if (slot == null || _rectTransform == null)
            {
                return;
            }

            // Bookkeeping comes first so the slot records this item as its occupant before the
            // item is moved under it.
            _placedOnDoll = true;
            _attachedSlot = slot;
            slot.SetOccupant(this);

            Transform parent = slot.GetPlacementParent();
            // worldPositionStays false puts the slot's anchored position in the slot's local
            // space; rotation and scale are reset because the drag reparenting changed them to
            // keep world size.
            _rectTransform.SetParent(parent, false);
            // As last sibling the item draws over earlier children of the placement parent.
            _rectTransform.SetAsLastSibling();
            _rectTransform.anchoredPosition = slot.placementAnchoredPosition;
            _rectTransform.localRotation = Quaternion.identity;
            _rectTransform.localScale = Vector3.one;

            ApplyPlacedOnDollVisuals(true);
        }

        /// <summary>인벤토리/팔레트 원위치로 되돌립니다. 비어 있던 슬롯을 복원합니다.</summary>
        public void ReturnToPaletteHome()
        {
            // The slot is freed before moving so the ring sync below sees it empty.
            DetachFromSlotOnly();

            if (_paletteHomeParent == null)
            {
                CachePaletteHome();
            }

            // With no home parent the item stays where it is, but the ring sync still runs.
            if (_paletteHomeParent != null)
            {
                _rectTransform.SetParent(_paletteHomeParent, false);
                _rectTransform.SetSiblingIndex(_paletteHomeSiblingIndex);
                _rectTransform.anchoredPosition = _paletteHomeAnchoredPosition;
                // Re-shows the item in case it had been hidden.
                gameObject.SetActive(true);
                ApplyPlacedOnDollVisuals(false);
            }

            SyncDollRingSlotsAfterPaletteReturn();
        }

        /// <summary>소지품 → 팔레트 복귀 후 DOLL RING 슬롯을 기물에 맞춰 다시 표시/숨김합니다.</summary>
        private void SyncDollRingSlotsAfterPaletteReturn()
        {
            // Reached through the game-play singleton; with either the instance or its drop zone
            // missing, nothing is synced.
            DressupGamePlay play = DressupGamePlay.instance;
            DressupDollDropZone zone = play != null ? play.dollDropZone : null;
            if (zone is null)
            {
                return;
            }

            zone.SyncRingSlotsForAccessoryBasket();
        }

        /// <summary>드래그를 시작한 부모가 드롭 슬롯(검은 원 인벤)인지 확인합니다.</summary>
        public bool IsOriginFromDollSlot()
        {
            // GetComponentInParent also checks the parent itself, so any transform at or under a
            // slot counts as a slot origin.
            return _originParent != null
                && _originParent.GetComponentInParent<DressupLayerSlot>() != null;
        }

        private void ReturnToOrigin()
        {
            if (_rectTransform == null || _originParent == null)
            {
                return;
            }

            bool returnToDollSlot = IsOriginFromDollSlot();

            // worldPositionStays false so the stored anchored position is reapplied in the origin
            // parent's local space.
            _rectTransform.SetParent(_originParent, false);
            _rectTransform.SetSiblingIndex(_originSiblingIndex);
            _rectTransform.anchoredPosition = _originAnchoredPosition;

            // OnBeginDrag cleared the slot, so returning to it must register the item as occupant
            // again.
            if (returnToDollSlot)
            {
                DressupLayerSlot originSlot = _originParent.GetComponentInParent<DressupLayerSlot>();
                if (originSlot != null)
                {
                    _placedOnDoll = true;
                    _attachedSlot = originSlot;
                    originSlot.SetOccupant(this);
                    ApplyPlacedOnDollVisuals(true);
                    return;
                }
            }

            // Any other origin leaves the item off the doll with palette visuals.
            _placedOnDoll = false;
            _attachedSlot = null;
            ApplyPlacedOnDollVisuals(false);
        }

        private void DetachFromSlotOnly()
        {
            // The slot is cleared only if it still points at this item.
            if (_attachedSlot != null && _attachedSlot.Occupant == this)
            {
                _attachedSlot.ClearOccupant();
            }

            _attachedSlot = null;
            _placedOnDoll = false;
        }


        /// <summary>
        /// Unity only allows alpha hit testing on a readable, non-crunched texture; a null sprite
        /// or texture is let through.
        /// </summary>
        private static bool CanModifyAlphaHitThreshold(Sprite sprite)
        {
            if (sprite == null)
            {
                return true;
            }

            Texture2D tex = sprite.texture;
            if (tex == null)
            {
                return true;
            }

            if (UnityEngine.Experimental.Rendering.GraphicsFormatUtility.IsCrunchFormat(tex.format))
            {
                return false;
            }

            return tex.isReadable;
        }

        private void SetSelectEffectActive(bool active)
        {
        }


        /// <summary>
        /// Only direct children are searched, in child order; grandchildren are never checked.
        /// </summary>
        private void ResolveForDropzoneImage()
        {
            forDropzoneImage = null;
            if (this.transform.childCount == 0)
            {
                return;
            }

            for (int i = 0; i < transform.childCount; i++)
            {
                Image img = transform.GetChild(i).GetComponent<Image>();
                if (img != null)
                {
                    forDropzoneImage = img;
                    return;
                }
            }
        }

        private void ApplyPlacedOnDollVisuals(bool placedOnDoll)
        {
            if (forDropzoneImage == null)
            {
                return;
            }

            if (defaultImage == null)
            {
                defaultImage = GetComponent<Image>();
            }

            // While placed the child image shows and the root image goes fully transparent, with
            // threshold 0 so its whole rect still catches the pointer.
            forDropzoneImage.enabled = placedOnDoll;

            if (defaultImage != null && defaultImage != forDropzoneImage)
            {
                defaultImage.color = new Color(1f, 1f, 1f, placedOnDoll ? 0f : 1f);
                if (placedOnDoll)
                {
                    ConfigureAlphaHitTest(true);
                }
                else
                {
                    ConfigureAlphaHitTest(false);
                }
            }
        }

        // alphaHitTestMinimumThreshold = 0.01f인 경우 = 거의 모든 점이 hit-test 가능
        // alphaHitTestMinimumThreshold = 0.4f인 경우 = 중각 정도 alpha 이상만 hit 가능
        // alphaHitTestMinimumThreshold = 1f인 경우 = 아이템을 거의 클릭할 수 없음
        private void ConfigureAlphaHitTest(bool placedOnDoll)
        {
            // Falls back to the Image on this object when none is assigned.
            Image graphic = graphicForAlphaHitTest != null ? graphicForAlphaHitTest : GetComponent<Image>();
            if (graphic == null)
            {
                return;
            }

            if (!CanModifyAlphaHitThreshold(graphic.sprite))
            {
                return;
            }

            try
            {
                // Example: in the palette, pixels with alpha below 0.01 let clicks through; on the
                // doll, 0 makes every pixel hittable.
                graphic.alphaHitTestMinimumThreshold = placedOnDoll ? 0f : alphaHitTestMinimumThreshold;
            }
            catch (System.InvalidOperationException)
            {
            }
        }

    }
}
