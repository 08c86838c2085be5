/*
 * Runs one shopping round on the play screen. StartGame takes the duration and mission from
 * JangbogiGameManager.instance, resets the basket and the shop carousel, and shows the mission
 * panel for five seconds. Update advances the clock only when the game has started, is not
 * manually paused and the manager is in the Play state. It refreshes the slider and the mm:ss
 * label and calls OnTimeUp when the time runs out. The mission text is shown in the panel title
 * and also in an alert box that carries other messages.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Jangbogi
{
    /// <summary>플레이 화면 루트. 상점 캐러셀 + 좌측 장바구니, 미션(3종 권장 풀 + 집합 일치 3건 성공).</summary>
    public class JangbogiGamePlay : MonoBehaviour
    {
        [Header("상점·장바구니")]
        public JangbogiShopCarousel shopCarousel;
        [Tooltip("좌측 장바구니. 미션 권장 재료 풀과 집합 일치 3개 이상이면 성공입니다.")]
        public JangbogiShoppingBasket basket;

        [Header("미션 표시")]
        [Tooltip("플레이 시작 시 최초로 켜지는 미션 안내 패널")]
        public GameObject missionPanel;
        [Tooltip("경고·힌트(미션 문구) 공용. 하위 TextMeshProUGUI에 메시지를 넣습니다.")]
        public GameObject alertAndHintGuideBox;
        public TextMeshProUGUI missionTitleText;

        [Header("시간")]
        public Slider remainingTimeSlider;
        public TextMeshProUGUI remainingTimeText;

        private float _elapsedTime;
        private float _timeLimitSeconds;
        private bool _gameStarted;
        private bool _isManualPaused;
        /// <summary>
        /// Null when the manager has no mission or its mission fails DefinesPlayableMission. In
        /// that case IsMissionCleared returns false and the mission text falls back to a fixed
        /// prompt.
        /// </summary>
        private JangbogiMissionConfig _activeMission;
        /// <summary>
        /// Handle of the pending panel-hide coroutine, kept so that a restart or OnDisable can
        /// cancel it.
        /// </summary>
        private Coroutine _hideMissionPanelRoutine;

        private void OnDisable()
        {
            // Cancelling here stops an old hide timer from firing after the object is enabled
            // again. The shared alert box closes together with the screen.
            StopHideMissionPanelRoutine();
            HideAlertAndHintGuide();
        }

        public float GetElapsedTime() => _elapsedTime;

        public bool IsMissionCleared()
        {
            if (basket == null || _activeMission == null) return false;
            // Success needs at least SuccessMatchThreshold (3) basket items matching the mission
            // pool, as counted by the basket.
            return basket.CountMultisetMatches(_activeMission) >= JangbogiMissionConfig.SuccessMatchThreshold;
        }

        private void OnRectTransformDimensionsChange()
        {
            // A screen size change rebuilds the carousel layout and snaps it back to the shop it
            // was showing, so the pages stay aligned.
            if (shopCarousel == null || !isActiveAndEnabled) return;
            shopCarousel.RefreshLayout();
            shopCarousel.GoToShop(shopCarousel.CurrentShopIndex, false);
        }

        public void StartGame()
        {
            _gameStarted = true;
            _isManualPaused = false;
            _elapsedTime = 0f;
            // Falls back to 180 seconds when no game manager exists.
            _timeLimitSeconds = JangbogiGameManager.instance != null ? JangbogiGameManager.instance.gameDuration : 180f;
            _activeMission = JangbogiGameManager.instance != null ? JangbogiGameManager.instance.CurrentMission : null;
            // A mission with no message, or with fewer than three non-empty ingredient IDs, is
            // dropped because it could never be cleared.
            if (_activeMission != null && !_activeMission.DefinesPlayableMission())
                _activeMission = null;

            if (missionPanel != null)
            {
                missionPanel.SetActive(true);
                // Any earlier hide timer is stopped first, or a previous round's coroutine could
                // close the freshly shown panel early.
                StopHideMissionPanelRoutine();
                _hideMissionPanelRoutine = StartCoroutine(HideMissionPanelAfterDelay());
            }

            if (missionTitleText != null)
                missionTitleText.text = BuildMissionUiText();
            HideAlertAndHintGuide();

            if (basket != null)
                basket.Clear();
            if (shopCarousel != null)
                shopCarousel.Initialize(0);

            // The slider range is set from the new time limit before the first refresh, so the
            // value is not clamped against an old maximum.
            ConfigureTimeSlider();
            RefreshTimeUi();
        }

        private void StopHideMissionPanelRoutine()
        {
            if (_hideMissionPanelRoutine != null)
            {
                StopCoroutine(_hideMissionPanelRoutine);
                _hideMissionPanelRoutine = null;
            }
        }

        private IEnumerator HideMissionPanelAfterDelay()
        {
            // WaitForSeconds uses scaled time, so the five-second delay stretches if
            // Time.timeScale is lowered.
            yield return new WaitForSeconds(5f);
            if (missionPanel != null)
                missionPanel.SetActive(false);
            _hideMissionPanelRoutine = null;
        }

        public void SetManualPaused(bool paused) => _isManualPaused = paused;

        /// <summary>장바구니 상태와 무관하게 임의 메시지를 같은 alert 박스에 표시</summary>
        public void ShowAlert(string message)
        {
            if (alertAndHintGuideBox == null) return;
            alertAndHintGuideBox.SetActive(true);
            // The message goes into the first TextMeshProUGUI found under the box, looked up after
            // the box is activated.
            var tmp = alertAndHintGuideBox.GetComponentInChildren<TextMeshProUGUI>();
            if (tmp != null)
                tmp.text = message;
        }

        /// <summary>숙제 진행 중 힌트 버튼: 미션 안내 패널이 닫혀 있어도 동일 alert에 미션 문구 표시</summary>
        public void ShowMissionHint()
        {
            // Hints are ignored before StartGame and outside the Play state.
            if (!_gameStarted || JangbogiGameManager.instance == null || JangbogiGameManager.instance.currentState != JangbogiGameManager.GameState.Play)
                return;
            ShowAlert(BuildMissionUiText());
        }

        public void HideAlertAndHintGuide()
        {
            if (alertAndHintGuideBox != null)
                alertAndHintGuideBox.SetActive(false);
        }

        private string BuildMissionUiText()
        {
            var displayed = string.Empty;
            // The playable check runs again here so that a mission with an empty message shows the
            // fallback prompt instead of blank text.
            if (_activeMission != null && _activeMission.DefinesPlayableMission())
                displayed = _activeMission.missionMessage;
            if (string.IsNullOrWhiteSpace(displayed))
                return "미션 데이터를 확인하세요";

            return displayed;
        }

        public void RequestShowResult()
        {
            if (JangbogiGameManager.instance != null)
                JangbogiGameManager.instance.OnOpenResultButton();
        }

        /// <summary>장바구니가 가득 찼을 때 플레이 중이면 게임 매니저에 알림</summary>
        public void NotifyBasketFull()
        {
            if (!_gameStarted || JangbogiGameManager.instance == null)
                return;
            if (JangbogiGameManager.instance.currentState != JangbogiGameManager.GameState.Play)
                return;
            JangbogiGameManager.instance.OnBasketFull();
        }

        private void Update()
        {
            if (!_gameStarted || _isManualPaused) return;
            if (JangbogiGameManager.instance == null || JangbogiGameManager.instance.currentState != JangbogiGameManager.GameState.Play)
                return;

            _elapsedTime += Time.deltaTime;
            // Clamped at zero so the slider and label never show negative time.
            float remaining = Mathf.Max(0f, _timeLimitSeconds - _elapsedTime);
            RefreshTimeUi(remaining);

            // Checked after the refresh, so the label already reads 00:00 when the time-up call
            // goes out.
            if (remaining <= 0f)
                JangbogiGameManager.instance.OnTimeUp();
        }

        private void ConfigureTimeSlider()
        {
            if (remainingTimeSlider != null)
            {
                remainingTimeSlider.minValue = 0f;
                remainingTimeSlider.maxValue = _timeLimitSeconds;
                remainingTimeSlider.value = _timeLimitSeconds;
            }
        }

        private void RefreshTimeUi(float remainingSeconds)
        {
            if (remainingTimeSlider != null)
                remainingTimeSlider.value = remainingSeconds;
            if (remainingTimeText != null)
            {
                // Rounding up keeps the label off 00:00 while time is still left. For example,
                // 59.2 seconds becomes 60 and shows 01:00, and 0.3 seconds shows 00:01.
                int total = Mathf.CeilToInt(remainingSeconds);
                int minutes = total / 60;
                int seconds = total % 60;
                remainingTimeText.text = $"남은 시간 {minutes:00}:{seconds:00}";
            }
        }

        private void RefreshTimeUi()
        {
            float remaining = Mathf.Max(0f, _timeLimitSeconds - _elapsedTime);
            RefreshTimeUi(remaining);
        }

        /// <summary>버튼 OnClick 등으로 미션 문구만 다시 alert에 표시 (입력 경고와 같은 박스)</summary>
        public void OnClickShowCurrentMission()
        {
            ShowAlert(BuildMissionUiText());
        }
    }
}
