/*
 * Lets an ingredient be dragged into a shopping basket. OnBeginDrag records the ingredient's
 * parent, sibling index and anchored position, moves it under the enclosing Canvas and stops it
 * blocking raycasts. OnDrag makes it follow the pointer. OnEndDrag raycasts at the release point
 * and offers the ingredient to each JangbogiShoppingBasket found above a hit object. The
 * ingredient always goes back to its recorded slot, and it deactivates itself if a basket accepted
 * it. Awake and OnEnable hide the select effect and apply the alpha hit-test threshold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jangbogi
{
    /// <summary>
    /// 장보기용 제시 재료. 드래그를 놓은 위치에서 레이캐스트로 바구니를 찾아
    /// <see cref="JangbogiShoppingBasket.TryPlaceFromDrag"/>로 바구니 배치를 시도한다.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class JangbogiDraggableIngredient : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Shared by every instance and cleared before each drop, so one list is reused instead of
        /// allocating one per release.
        /// </summary>
        private static readonly List<RaycastResult> RaycastScratch = new List<RaycastResult>(16);

        [Tooltip("미션·검증용 ID (예: apple, pork_ribs)")]
        public string ingredientId;

        /// <summary>
        /// The three origin fields are captured in OnBeginDrag and read by ReturnToOrigin.
        /// </summary>
        private RectTransform _rectTransform;
        private Canvas _rootCanvas;
        private CanvasGroup _canvasGroup;
        private Transform _originParent;
        private int _originSiblingIndex;
        private Vector2 _originAnchoredPosition;
        [Tooltip("0이면 알파 무시(전체 사각형이 히트). 0보다 크면 이 값 미만 알파는 통과(드래그에 안 잡힘).")]
        [Range(0f, 1f)]
        [SerializeField] private float alphaHitTestMinimumThreshold = 0.01f;
        [Tooltip("비우면 같은 오브젝트의 Image에 적용합니다. 알파 히트는 스프라이트 텍스처 Read/Write가 켜져 있어야 합니다.")]
        [SerializeField] private Image graphicForAlphaHitTest;
        [Tooltip("비우면 첫 번째 자식 오브젝트를 선택 이펙트로 씁니다. 드래그 중에만 켜집니다.")]
        [SerializeField] private GameObject selectEffect;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            // The first child is used only when no effect is assigned; with no children,
            // selectEffect stays null and SetSelectEffectActive does nothing.
            if (selectEffect == null && transform.childCount > 0)
            {
                selectEffect = transform.GetChild(0).gameObject;
            }

            SetSelectEffectActive(false);
            ConfigureAlphaHitTest();
        }

        private void ConfigureAlphaHitTest()
        {
            Image img = graphicForAlphaHitTest != null
                ? graphicForAlphaHitTest
                : GetComponent<Image>();
            if (img == null)
            {
                return;
            }

            img.alphaHitTestMinimumThreshold = alphaHitTestMinimumThreshold;
        }

        /// <summary>
        /// Repeats Awake's setup so a reactivated ingredient (for example one hidden after
        /// placement) starts with its effect off and the current threshold applied.
        /// </summary>
        private void OnEnable()
        {
            SetSelectEffectActive(false);
            ConfigureAlphaHitTest();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _originParent = _rectTransform.parent;
            _originSiblingIndex = _rectTransform.GetSiblingIndex();
            _originAnchoredPosition = _rectTransform.anchoredPosition;

            if (_rootCanvas == null)
            {
                // GetComponentInParent also checks this object, and the result is cached for later
                // drags.
                _rootCanvas = GetComponentInParent<Canvas>();
            }

            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
                if (_canvasGroup == null)
                {
                    _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                }
            }

            if (_rootCanvas != null)
            {
                // Passing true keeps the ingredient's on-screen position. As the last child of the
                // canvas it is drawn above sibling UI while dragged.
                _rectTransform.SetParent(_rootCanvas.transform, true);
            }

            // Without this, the drop raycast would hit the ingredient itself before the basket
            // beneath it.
            _canvasGroup.blocksRaycasts = false;
            SetSelectEffectActive(true);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_rectTransform != null)
            {
                // Assigns the screen pointer position directly as the world position, which puts
                // the ingredient under the pointer on a Screen Space - Overlay canvas.
                _rectTransform.position = eventData.position;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // 놓은 위치의 RaycastAll 결과 중 바구니가 배치를 받아들이면 배치 성공으로 처리한다.
            bool placedInCart = false;
            if (eventData != null && EventSystem.current != null)
            {
                RaycastScratch.Clear();
                // Hits are checked in the order RaycastAll returns. The first basket whose
                // TryPlaceFromDrag returns true takes the ingredient, and the loop stops so no
                // second basket is offered it.
                EventSystem.current.RaycastAll(eventData, RaycastScratch);
                for (int i = 0; i < RaycastScratch.Count; i++)
                {
                    JangbogiShoppingBasket basket = RaycastScratch[i].gameObject.GetComponentInParent<JangbogiShoppingBasket>();
                    if (basket != null && basket.TryPlaceFromDrag(this))
                    {
                        placedInCart = true;
                        break;
                    }
                }
            }

            if (_canvasGroup != null)
            {
                _canvasGroup.blocksRaycasts = true;
            }

            // Runs even on success, so a placed ingredient that is later re-enabled reappears in
            // its original slot.
            ReturnToOrigin();
            SetSelectEffectActive(false);

            if (placedInCart)
            {
                gameObject.SetActive(false);
            }
        }

        private void SetSelectEffectActive(bool active)
        {
            if (selectEffect != null)
            {
                selectEffect.SetActive(active);
            }
        }

        private void ReturnToOrigin()
        {
            // _originParent is null until a drag has begun, so nothing moves before then.
            if (_rectTransform == null || _originParent == null)
            {
                return;
            }

            // Passing false lets the restored anchoredPosition be interpreted in the original
            // parent's layout again.
            _rectTransform.SetParent(_originParent, false);
            _rectTransform.SetSiblingIndex(_originSiblingIndex);
            _rectTransform.anchoredPosition = _originAnchoredPosition;
        }
    }
}
