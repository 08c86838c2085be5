/*
 * Drives a mortar step in which each button press plays one of two alternating animator triggers
 * and counts a hit. At the required count, the button is disabled and a coroutine waits a set
 * delay before calling GamePlay to advance. Each hit refreshes the two count texts and the
 * completed image's alpha. Initialize resets the count and rewires the button, while OnDisable
 * cancels any pending advance. Other code can read the hit count or a score mapped from it.
 */
using System.Collections;
using System.Collections.Generic;
using Hwajeon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HwajeonGame
{
    /// <summary>
    /// 화전 절구: <see cref="RequiredHitCount"/>회 타격 후 잠시 뒤 다음 단계로 진행합니다.
    /// 남은 타격 표시는 <see cref="_hitCount"/>에서 계산합니다.
    /// </summary>
    public class GameStep_2 : MonoBehaviour
    {
        /// <summary>절구 타격 목표 횟수.</summary>
        public const int RequiredHitCount = 30;

        /// <summary>
        /// Trigger names must match parameters on mortarAnimator's controller.
        /// </summary>
        private const string TriggerHit0 = "hit_0";
        private const string TriggerHit1 = "hit_1";

        /// <summary>
        /// Its alpha rises from 0 to 1 as hits go from 0 to RequiredHitCount.
        /// </summary>
        public Image completedImage;

        [SerializeField]
        [Min(0f)]
        private float delayBeforeNextStepSeconds = 1f;

        [SerializeField]
        private Animator mortarAnimator;

        [SerializeField]
        private Button mortarHitButton;

        [SerializeField]
        private TextMeshProUGUI hitCountText;

        [SerializeField]
        private TextMeshProUGUI remainingHitCountText;

        [Tooltip("GameOver 연출용. 절구 스텝에서는 비웁니다.")]
        public List<string> cookedIngredients = new List<string>();

        /// <summary>
        /// Capped in practice at RequiredHitCount because OnClickMortarHit refuses presses once it
        /// is reached.
        /// </summary>
        private int _hitCount;
        /// <summary>
        /// Holds the pending delayed advance so Initialize and OnDisable can cancel it.
        /// </summary>
        private Coroutine _advanceAfterDelayRoutine;
        private bool _nextTriggerIsHit0 = true;

        /// <summary>
        /// 현재 절구 타격 누적 횟수(0 ~ <see cref="RequiredHitCount"/>). 게임 오버 등 외부 조회용.
        /// </summary>
        public int GetMortarHitCount()
        {
            return _hitCount;
        }

        /// <summary>
        /// 절구 타격 누적(0~<see cref="RequiredHitCount"/>)으로 <see cref="GameStep_2.GetScore"/> 계산. (GameOver 합산 등 외부 재계산용)
        /// </summary>
        public static int GetScoreForMortarHitCount(int hitCount)
        {
            // Example: 14 hits give 10, 15 to 29 give 20, 30 give 40, and 0 gives 0.
            if (hitCount >= RequiredHitCount)
                return 40;
            if (hitCount >= 15)
                return 20;
            if (hitCount > 0)
                return 10;
            return 0;
        }

        public void Initialize()
        {
            // Cancels a pending advance so that re-entering the step does not jump ahead on a
            // timer from the previous run.
            if (_advanceAfterDelayRoutine != null)
            {
                StopCoroutine(_advanceAfterDelayRoutine);
                _advanceAfterDelayRoutine = null;
            }

            if (cookedIngredients == null)
                cookedIngredients = new List<string>();
            else
                cookedIngredients.Clear();

            _hitCount = 0;
            _nextTriggerIsHit0 = true;
            RefreshMortarProgressVisuals();

            if (mortarHitButton != null)
            {
                // Listeners are cleared before adding one so that repeated Initialize calls
                // register OnClickMortarHit only once.
                mortarHitButton.onClick.RemoveAllListeners();
                mortarHitButton.onClick.AddListener(OnClickMortarHit);
                mortarHitButton.interactable = true;
            }
        }

        /// <summary>
        /// 절구 버튼: <c>hit_0</c>과 <c>hit_1</c>을 버튼마다 한 번씩 번갈아 재생하고,
        /// <see cref="RequiredHitCount"/>회에 도달하면 잠시 뒤 다음 단계로 넘어갑니다.
        /// </summary>
        private void OnClickMortarHit()
        {
            // Blocks late presses, such as one arriving after completion disabled the button.
            if (mortarHitButton != null && !mortarHitButton.interactable)
                return;
            if (_hitCount >= RequiredHitCount)
                return;

            if (mortarAnimator != null)
            {
                string trigger = _nextTriggerIsHit0 ? TriggerHit0 : TriggerHit1;
                mortarAnimator.SetTrigger(trigger);
            }

            // Flips even without an animator, so the hit_0, hit_1 order stays aligned with the
            // count.
            _nextTriggerIsHit0 = !_nextTriggerIsHit0;
            _hitCount++;
            RefreshMortarProgressVisuals();

            if (_hitCount >= RequiredHitCount)
            {
                if (mortarHitButton != null)
                    mortarHitButton.interactable = false;
                // Stops any earlier routine so only one delayed advance can be pending.
                if (_advanceAfterDelayRoutine != null)
                    StopCoroutine(_advanceAfterDelayRoutine);
                _advanceAfterDelayRoutine = StartCoroutine(CoAdvanceToNextStepAfterDelay());
            }
        }

        /// <summary>
        /// 완료 후 <see cref="delayBeforeNextStepSeconds"/> 동안 기다린 다음 <see cref="GamePlay.OnClickNextStep"/>을 호출합니다.
        /// </summary>
        private IEnumerator CoAdvanceToNextStepAfterDelay()
        {
            yield return new WaitForSeconds(delayBeforeNextStepSeconds);
            // Cleared before advancing, so a later OnDisable or Initialize does not try to stop a
            // finished routine.
            _advanceAfterDelayRoutine = null;
            GamePlay.instance.OnClickNextStep();
        }

        /// <summary>수치 텍스트: 누적 타격 수와 남은 타격 수.</summary>
        private void RefreshMortarProgressVisuals()
        {
            // The "00" format pads to two digits, so 7 shows as "07".
            if (hitCountText != null)
                hitCountText.text = Mathf.Clamp(_hitCount, 0, RequiredHitCount).ToString("00");

            if (remainingHitCountText != null)
            {
                int remaining = Mathf.Max(0, RequiredHitCount - _hitCount);
                remainingHitCountText.text = remaining + "회";
            }

            RefreshCompletedImageAlpha();
        }

        /// <summary>30회 진행도(0~1)에 맞춰 완성 이미지 알파를 설정합니다.</summary>
        private void RefreshCompletedImageAlpha()
        {
            if (completedImage == null)
                return;

            // A float constant makes the division fractional: 15 hits give alpha 0.5 instead of
            // integer 0.
            const float sliderMax = RequiredHitCount;
            float fillAmount = Mathf.Clamp01(_hitCount / sliderMax);
            Color c = completedImage.color;
            c.a = fillAmount;
            completedImage.color = c;
        }

        /// <summary>점수(0/10/20/40)를 반환합니다.</summary>
        public int GetScore()
        {
           return GetScoreForMortarHitCount(_hitCount);
        }

        /// <summary>
        /// Disabling the object before the delay ends drops the advance; it does not run later.
        /// </summary>
        private void OnDisable()
        {
            if (_advanceAfterDelayRoutine != null)
            {
                StopCoroutine(_advanceAfterDelayRoutine);
                _advanceAfterDelayRoutine = null;
            }
        }
    }
}
