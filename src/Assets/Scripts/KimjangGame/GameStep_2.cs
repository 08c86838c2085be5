/*
 * Runs the salting step by drag and drop. Initialize finds the enclosing canvas and resets every
 * button under the salt root, giving each one a drag-source component configured with this step,
 * its index and the canvas. A drop reported back through TryProcessSaltDropFromDrag counts only
 * when released inside the drop zone. Each button counts once and is then locked with the selected
 * sprite. The resulting count gates OnClickNextStep and is read by the result screen.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Kimjang;

namespace KimjangGame
{
    /// <summary>
    /// 김장 단계 2: 소금 버튼을 드롭 영역으로 끌어다 놓아 소금을 넣습니다.
    /// 넣은 소금컵 수는 GameOver에서 결과 메시지를 정하는 데 쓰입니다.
    /// </summary>
    public class GameStep_2 : MonoBehaviour
    {
        private const string RequiredAlertMessage = "소금을 한 컵 이상 넣어 주세요.";

        [SerializeField]
        private Transform saltButtonsRoot;

        public RectTransform saltDropZoneRect;

        [SerializeField]
        private Sprite defaultSaltSprite;

        [SerializeField]
        private Sprite selectedSaltSprite;

        /// <summary>
        /// Canvas passed to each drag source in ResetSaltButtons; it is resolved first in
        /// Initialize for that reason.
        /// </summary>
        private Canvas _rootCanvas;
        /// <summary>
        /// Number of distinct salt buttons dropped so far; reset to 0 on Initialize and raised only
        /// by ApplySaltSelection.
        /// </summary>
        private int _selectedSaltCount;
        public Animator saltActionAnimator;

        public int GetSelectedSaltCount()
        {
            return _selectedSaltCount;
        }

        public void Initialize()
        {
            ResolveRootCanvas();
            ResetSaltButtons();
        }

        public void OnClickNextStep()
        {
            // Leaving with zero cups is refused with an alert, so the result screen sees at least
            // 1 when reached through this button.
            if (_selectedSaltCount <= 0)
            {
                GamePlay.instance.ShowAlert(RequiredAlertMessage);
                return;
            }
            GamePlay.instance.OnClickNextStep();
        }

        /// <summary>
        /// 드래그를 놓은 위치가 드롭 영역 안이면 해당 소금 버튼 선택을 적용합니다.
        /// </summary>
        public void TryProcessSaltDropFromDrag(int buttonIndex, PointerEventData eventData)
        {
            if (saltDropZoneRect == null || eventData == null)
            {
                return;
            }

            // For a screen-space overlay canvas this camera is null, which
            // RectangleContainsScreenPoint accepts for screen coordinates.
            Camera cam = eventData.pressEventCamera;
            if (!RectTransformUtility.RectangleContainsScreenPoint(saltDropZoneRect, eventData.position, cam))
            {
                return;
            }

            ApplySaltSelection(buttonIndex);
        }

        private void ResolveRootCanvas()
        {
            // The step's own parent canvas is preferred; the salt root's parent canvas is used
            // only when the step has none.
            _rootCanvas = GetComponentInParent<Canvas>();
            if (_rootCanvas == null && saltButtonsRoot != null)
            {
                _rootCanvas = saltButtonsRoot.GetComponentInParent<Canvas>();
            }
        }

        private Button[] GetSaltButtons()
        {
            if (saltButtonsRoot == null)
            {
                return Array.Empty<Button>();
            }

            // Inactive buttons are included, and reset and apply both call this, so an index given
            // at reset selects the same button later as long as the hierarchy is unchanged.
            return saltButtonsRoot.GetComponentsInChildren<Button>(true);
        }

        private void ResetSaltButtons()
        {
            _selectedSaltCount = 0;

            Button[] buttons = GetSaltButtons();
            for (int i = 0; i < buttons.Length; i++)
            {
                Button btn = buttons[i];
                if (btn == null)
                {
                    continue;
                }

                // Click listeners are removed, so salt is added only by dropping, not by tapping.
                btn.onClick.RemoveAllListeners();
                btn.interactable = true;

                Image img = btn.image != null ? btn.image : btn.GetComponent<Image>();
                if (defaultSaltSprite != null && img != null)
                {
                    img.sprite = defaultSaltSprite;
                }

                // The drag source is added at runtime when missing, so buttons need no setup in
                // the scene.
                KimjangStep2SaltDragSource dragSource = btn.GetComponent<KimjangStep2SaltDragSource>();
                if (dragSource == null)
                {
                    dragSource = btn.gameObject.AddComponent<KimjangStep2SaltDragSource>();
                }

                dragSource.Configure(this, i, _rootCanvas);
            }
        }

        private void ApplySaltSelection(int index)
        {
            Button[] buttons = GetSaltButtons();
            // An index outside the current button list is ignored instead of throwing.
            if (index < 0 || index >= buttons.Length)
            {
                return;
            }

            Button saltBtn = buttons[index];
            // A button already used is not interactable, so dropping it a second time adds
            // nothing.
            if (saltBtn == null || !saltBtn.interactable)
            {
                return;
            }

            if (saltActionAnimator != null)
            {
                saltActionAnimator.SetTrigger("Salt");
            }

            saltBtn.interactable = false;

            Image img = saltBtn.image != null ? saltBtn.image : saltBtn.GetComponent<Image>();
            if (selectedSaltSprite != null && img != null)
            {
                img.sprite = selectedSaltSprite;
            }

            // One cup per distinct button; with five buttons the count can reach at most 5.
            _selectedSaltCount++;
        }
    }
}
