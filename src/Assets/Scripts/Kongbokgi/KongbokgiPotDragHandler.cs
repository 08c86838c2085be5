/*
 * Drags a pot UI element onto a serving area to submit it, and also forwards clicks as stir
 * actions. A drag starts only when GamePlay allows serving, dragParent exists, and the pointer
 * maps into dragParent's space. When it starts, it sets _dragInProgress, dims the CanvasGroup and
 * switches off the pot's raycast target. On release, the pot must have the required stir count and
 * be over servingDropArea before GamePlay.TryEvaluateServing receives the bean and barley counts.
 * In every case the pot snaps back to its Awake position and its raycast target is restored in a
 * finally block.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kongbokgi
{
    /// <summary>
    /// 냄비 UI가 손가락을 따라 움직이고, 손을 떼면 제자리로 복귀합니다.
    /// 드롭 검사는 <see cref="servingDropArea"/> 접시 영역에서만 성립합니다.
    /// 드래그 중에는 자신의 Graphic 레이캐스트를 잠시 끄고, 드래그가 끝나면 되돌립니다.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class KongbokgiPotDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Header("Drop 판정")]
        [Tooltip("놓는 영역(RectTransform). 손끝 스크린 좌표가 이 사각형 안이면 드롭으로 인정됩니다.")]
        public RectTransform servingDropArea;

        [Header("Draggable (드래그 시 자신의 위치)")]
        [Tooltip("비우면 냄비 RectTransform의 parent를 사용합니다.")]
        public RectTransform dragParent;

        [Header("젓기(클릭) / 드래그 구분 (선택)")]
        [Tooltip("드래그 시작 시 잠시 끄는 Graphic(투명 Image 등). 비우면 GetComponent<Graphic>")]
        public Graphic selfRaycastGraphic;

        RectTransform _rect;
        Vector2 _dragOffset;
        /// <summary>
        /// Captured once in Awake; every ResetPotPosition call returns the pot here.
        /// </summary>
        Vector2 _homeAnchoredPosition;
        bool _dragInProgress;
        bool _savedRaycastTarget;
        /// <summary>
        /// Marks that _savedRaycastTarget holds a real value, so a restore only undoes a change
        /// that was actually made.
        /// </summary>
        bool _toggledRaycast;
        Graphic _resolvedRaycastGraphic;

        void Awake()
        {
            _rect = GetComponent<RectTransform>();
            _homeAnchoredPosition = _rect.anchoredPosition;
            if (dragParent == null)
            {
                // The cast yields null if the parent is not a RectTransform, and OnBeginDrag then
                // refuses to start.
                dragParent = _rect.parent as RectTransform;
            }
        }

        public void ResetPotPosition()
        {
            if (_rect != null)
            {
                _rect.anchoredPosition = _homeAnchoredPosition;
            }
        }


        /// <summary>
        /// 젓기 <b>Button 클릭</b>으로 <see cref="KongbokgiPotController.OnClickPotStirButton"/>을 부릅니다.
        /// 드래그 중일 때는 젓기를 건너뜁니다.
        /// </summary>
        public void OnClickPot()
        {
            Debug.Log("OnPointerClick" + _dragInProgress);
            // A click arriving while a drag is active does not count as a stir.
            if (_dragInProgress)
            {
                return;
            }

            var pot = GamePlay.instance != null ? GamePlay.instance.potController : null;
            if (pot == null)
            {
                return;
            }
            pot.OnClickPotStirButton();
        }

        public void OnPointerClick(PointerEventData eventData)
        {

            Debug.Log("OnPointerClick" + _dragInProgress);
            if (_dragInProgress)
            {
                return;
            }

            var pot = GamePlay.instance != null ? GamePlay.instance.potController : null;
            if (pot == null)
            {
                return;
            }
            pot.OnClickPotStirButton();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            Debug.Log("OnBeginDrag" + _dragInProgress);
            // When this check refuses, _dragInProgress stays false, so OnDrag and OnEndDrag ignore
            // the rest of the gesture.
            if (GamePlay.instance == null || !GamePlay.instance.CanDragPotToServe())
            {
                return;
            }

            if (dragParent == null)
            {
                return;
            }

            Vector2 startPointer;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    dragParent,
                    eventData.position,
                    eventData.pressEventCamera,
                    out startPointer))
            {
                return;
            }

            // Keeps the grab point fixed. Example: pot at (100,50) and pointer at (120,40) give an
            // offset of (-20,10), so a pointer at (200,0) later places the pot at (180,10).
            _dragOffset = _rect.anchoredPosition - startPointer;
            _dragInProgress = true;
            GetComponent<CanvasGroup>().alpha = 0.9f;
            // Lets raycasts reach what lies under the pot while it is dragged.
            SuppressSelfRaycastForPointerThrough();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_dragInProgress || dragParent == null)
            {
                return;
            }

            Vector2 pointerLocal;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    dragParent,
                    eventData.position,
                    eventData.pressEventCamera,
                    out pointerLocal))
            {
                return;
            }

            _rect.anchoredPosition = pointerLocal + _dragOffset;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!_dragInProgress)
            {
                return;
            }

            // Cleared before any checks, so clicks stir again after a drag ends by any path.
            _dragInProgress = false;

            try
            {
                GetComponent<CanvasGroup>().alpha = 1f;

                if (GamePlay.instance == null)
                {
                    ResetPotPosition();
                    return;
                }

                // The stir count is checked before the drop position, so an under-stirred pot
                // shows the alert even when it is released outside the plate.
                if (GamePlay.instance.CurrentStirCount < GamePlay.instance.RequiredStirCount)
                {
                    GamePlay.instance.ShowAlert("목표 젓기 횟수를 채우세요.");
                    ResetPotPosition();
                    return;
                }

                if (!IsAtValidDrop(eventData))
                {
                    ResetPotPosition();
                    return;
                }

                var potCtrl = GamePlay.instance.potController;
                if (potCtrl == null)
                {
                    ResetPotPosition();
                    return;
                }

                // The pot returns home after evaluation whatever the outcome.
                GamePlay.instance.TryEvaluateServing(potCtrl.BeanInPot, potCtrl.BarleyInPot);
                ResetPotPosition();
            }
            finally
            {
                // Runs on every early return too, so the pot never stays unclickable after a drag.
                RestoreSelfRaycast();
            }
        }

        void SuppressSelfRaycastForPointerThrough()
        {
            // Prevents a second call from overwriting the saved value with the already-disabled
            // false.
            if (_toggledRaycast)
            {
                return;
            }

            _resolvedRaycastGraphic = selfRaycastGraphic != null
                ? selfRaycastGraphic
                : GetComponent<Graphic>();

            if (_resolvedRaycastGraphic == null)
            {
                return;
            }

            _savedRaycastTarget = _resolvedRaycastGraphic.raycastTarget;
            _resolvedRaycastGraphic.raycastTarget = false;
            _toggledRaycast = true;
        }

        void RestoreSelfRaycast()
        {
            if (_toggledRaycast && _resolvedRaycastGraphic != null)
            {
                _resolvedRaycastGraphic.raycastTarget = _savedRaycastTarget;
            }

            // Cleared even when the graphic was destroyed, so the next drag starts fresh.
            _toggledRaycast = false;
            _resolvedRaycastGraphic = null;
        }

        bool IsAtValidDrop(PointerEventData eventData)
        {
            if (servingDropArea == null || eventData == null)
            {
                return false;
            }

            // pressEventCamera is null for overlay canvases, and screen coordinates are then
            // tested directly.
            return RectTransformUtility.RectangleContainsScreenPoint(
                servingDropArea,
                eventData.position,
                eventData.pressEventCamera);
        }
    }
}
