/*
 * Runs the soup-boiling step. Initialize hides the finish object, makes the shared cooking
 * duration default to 10 seconds, fires a pot trigger chosen from step 1's ingredients, and starts
 * a coroutine. The coroutine fills the slider from 0 to 1.5 over that duration and feeds the value
 * to both animators. Stopping early freezes the slider, and GetCookingTierTag later turns its
 * value into B1 or B2 for GameOver. Advancing can pass through a timed finish display that
 * _isAdvancingStep protects from repeat clicks.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace NaengmyeonGame
{
    public class GameStep_2 : MonoBehaviour
    {
        public Slider cookingProgressSlider;
        public Animator cookingPotAnimator;
        public Animator fireAnimator;

        [Tooltip("다음 스텝으로 넘어가기 직전 1.5초 동안 표시할 오브젝트")]
        public GameObject stepFinishObject;

        /// <summary>표시 후 다음 스텝으로 넘어가기까지 대기(초)</summary>
        [SerializeField] private float stepFinishDisplayDuration = 1.5f;

        /// <summary>
        /// This flag is true while CoShowFinishThenAdvance runs. It stops repeated clicks from
        /// starting a second display and advancing twice.
        /// </summary>
        private bool _isAdvancingStep;

        public void Initialize()
        {
            _isAdvancingStep = false;
            if (stepFinishObject != null)
                stepFinishObject.SetActive(false);

            // The default is written back to the shared manager, which also keeps the fill loop
            // from dividing by zero.
            if (Naengmyeon.NaengmyeonGameManager.instance.cookingDuration <= 0)
                Naengmyeon.NaengmyeonGameManager.instance.cookingDuration = 10;

            ApplyIngredientVariantTriggerFromStep1();

            StartCoroutine(FillCookingProgressSlider());
        }

        /// <summary>GameStep_1 선택 재료 기준 솥 애니 트리거(초콜릿 > 딸기 > 아이스크림 우선순위).</summary>
        private void ApplyIngredientVariantTriggerFromStep1()
        {
            if (cookingPotAnimator == null) return;

            GameStep_1 step1 = Naengmyeon.GamePlay.instance.GetComponentInChildren<GameStep_1>(true);
            if (step1 == null || step1.cookedIngredients == null || step1.cookedIngredients.Count == 0) return;

            var c = step1.cookedIngredients;
            // The else-if chain fires at most one trigger, in the same priority order GameOver
            // uses for the soup sprites.
            if (c.Contains("초콜릿"))
                cookingPotAnimator.SetTrigger("chocolate");
            else if (c.Contains("딸기"))
                cookingPotAnimator.SetTrigger("strawberry");
            else if (c.Contains("아이스크림"))
                cookingPotAnimator.SetTrigger("icecream");
        }

        private void OnDisable()
        {
            _isAdvancingStep = false;
            if (stepFinishObject != null)
                stepFinishObject.SetActive(false);
            // Disabling the step halts the fill and any pending finish display, so no advance
            // happens from a disabled step.
            StopAllCoroutines();
        }

        IEnumerator FillCookingProgressSlider()
        {
            if (cookingProgressSlider == null) yield break;

            // The slider maximum of 1.5 is also the range GetCookingTierTag clamps to.
            cookingProgressSlider.maxValue = 1.5f;
            cookingProgressSlider.value = 0;

            float elapsedTime = 0f;
            float duration = Naengmyeon.NaengmyeonGameManager.instance.cookingDuration;

            while (elapsedTime < duration)
            {
                // The value is elapsed / duration × 1.5; with a 10-second duration the slider
                // reads 0.6 after 4 seconds.
                cookingProgressSlider.value = 
                    (elapsedTime / duration) * cookingProgressSlider.maxValue;
                elapsedTime += Time.deltaTime;

                yield return null;

                // The animators are updated after the yield, using the value set before it, so
                // they lag the slider by one frame.
                if (fireAnimator != null)
                    fireAnimator.SetFloat("speedMultiplier", cookingProgressSlider.value);
                if (cookingPotAnimator != null)
                    cookingPotAnimator.SetFloat("speedMultiplier", cookingProgressSlider.value);
            }

            // Letting the fill run to completion snaps the slider to 1.5, which reads as B2.
            cookingProgressSlider.value = cookingProgressSlider.maxValue;
        }

        // 다음 스텝으로 이동
        public void OnClickNextStep()
        {
            if (_isAdvancingStep) return;

            if (stepFinishObject != null)
                StartCoroutine(CoShowFinishThenAdvance());
            else
                Naengmyeon.GamePlay.instance.OnClickNextStep();
        }

        // 요리 멈추기 -> 다음 스텝으로
        public void OnClickStopCooking()
        {
            // This freezes the slider at its current value for the tier check. Stopping and
            // clearing the flag also cancels a running finish display, so OnClickNextStep starts
            // it again from the beginning.
            StopAllCoroutines();
            _isAdvancingStep = false;
            OnClickNextStep();
        }

        private IEnumerator CoShowFinishThenAdvance()
        {
            _isAdvancingStep = true;
            stepFinishObject.SetActive(true);
            yield return new WaitForSeconds(stepFinishDisplayDuration);
            stepFinishObject.SetActive(false);
            _isAdvancingStep = false;
            Naengmyeon.GamePlay.instance.OnClickNextStep();
        }

        /// <summary>국물 끓이기 슬라이더 구간 태그(B1/B2). 점수표 메시지 매칭에 사용.</summary>
        public string GetCookingTierTag()
        {
            // The maximum value is used only to clamp the slider value; the threshold below is
            // absolute.
            float max = cookingProgressSlider.maxValue > 0 ? cookingProgressSlider.maxValue : 1.5f;
            float v = Mathf.Clamp(cookingProgressSlider.value, 0f, max);
            // B1: 0.71 미만, B2: 0.71 이상
            if (v < 0.71f) return "B1";
            return "B2";
        }
    }
}
