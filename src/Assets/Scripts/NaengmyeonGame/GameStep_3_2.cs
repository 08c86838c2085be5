using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Naengmyeon;

namespace NaengmyeonGame
{
    /// <summary>
    /// 냉면(면) 만들기 3-2: 삶기 단계 — 프로그레스 슬라이더를 채우고, 다음 단계 버튼으로 진행합니다.
    /// GameStep_3에서 고른 냉면 종류(GetSelectedNoodleTypeIndex)에 맞는 Animator Trigger로 삶기 모션을 재생합니다.
    /// Trigger 이름은 "noodle" + 선택 인덱스 (예: noodle0, noodle1)입니다.
    /// </summary>
    public class GameStep_3_2 : MonoBehaviour
    {
        // Slider : 냉면 면 끓기 정도 View
        public Slider cookingProgressSlider;
        // Animator : 냉면 면 끓기 모션
        public Animator cookingPotAnimator;
        // Animator : 불 지피는 모션
        public Animator fireAnimator;

        /// <summary>
        /// 단계 진입 시 초기화
        /// </summary>
        // GameStep_3에서 선택한 면 인덱스(0,1,…)에 대응하는 Animator Trigger. 비어 있거나 해당 칸이 비면 "noodle0", "noodle1" 형식 사용.
        public void Initialize()
        {
            // A duration of zero or less would end the fill loop at once or divide by zero, so it
            // falls back to 10 seconds.
            if (NaengmyeonGameManager.instance.cookingDuration <= 0)
            {
                NaengmyeonGameManager.instance.cookingDuration = 10;
            }

            // The trigger is set before the fill starts, so the boil motion for the chosen noodle
            // plays from the first frame.
            ApplyNoodleBoilTriggerFromStep3();

            StartCoroutine(FillCookingProgressSlider());
        }

        /// <summary>
        /// GameStep_3에서 고른 냉면 종류에 맞춰 면이 삶아지는 Animation Trigger 를 발동시킵니다
        /// </summary>
        void ApplyNoodleBoilTriggerFromStep3()
        {
            if (cookingPotAnimator == null)
                return;

            // Passing true also searches inactive children, so GameStep_3 is found even when its
            // object is inactive.
            GameStep_3 step3 = GamePlay.instance.GetComponentInChildren<GameStep_3>(true);
            if (step3 == null)
                return;

            int noodleIndex = step3.GetSelectedNoodleTypeIndex();
            string triggerName = ResolveBoilTriggerName(noodleIndex);
            if (!string.IsNullOrEmpty(triggerName))
            {
                cookingPotAnimator.SetTrigger(triggerName);
            }
        }

        string ResolveBoilTriggerName(int noodleIndex)
        {
            // Index 0 gives "noodle0" and index 1 gives "noodle1". The Animator needs a trigger
            // with exactly this name.
            return "noodle" + noodleIndex.ToString();
        }

        void OnDisable()
        {
            // Leaving the step stops the fill, so it cannot keep driving the animators or the
            // slider.
            StopAllCoroutines();
        }

        IEnumerator FillCookingProgressSlider()
        {
            if (cookingProgressSlider == null)
                yield break;

            // A max of 1.5 lets the bar go past 1.0. GetCookingTierTag treats up to 1.0 as C2 and
            // anything above as C3.
            cookingProgressSlider.maxValue = 1.5f;
            cookingProgressSlider.value = 0f;

            float elapsedTime = 0f;

            float duration = NaengmyeonGameManager.instance.cookingDuration;
            while (elapsedTime < duration)
            {
                // With a 10 s duration and 5 s elapsed, the value is 0.5 × 1.5 = 0.75.
                cookingProgressSlider.value = (elapsedTime / duration) * cookingProgressSlider.maxValue;
                elapsedTime += Time.deltaTime;

                yield return null;

                // The animators' speedMultiplier follows the bar, so fire and pot speed up as it
                // fills, up to 1.5.
                if (fireAnimator != null)
                    fireAnimator.SetFloat("speedMultiplier", cookingProgressSlider.value);

                if (cookingPotAnimator != null)
                    cookingPotAnimator.SetFloat("speedMultiplier", cookingProgressSlider.value);
            }

            // The loop exits before the last fraction is written, so the bar is snapped to full
            // here.
            cookingProgressSlider.value = cookingProgressSlider.maxValue;
        }

        /// <summary>
        /// 다음 단계 버튼 클릭 시 호출
        /// </summary>
        public void OnClickNextStep()
        {
            GamePlay.instance.OnClickNextStep();
        }

        /// <summary>
        /// 삶기 중단 버튼 클릭 시 호출
        /// </summary>
        public void OnClickStopCooking()
        {
            // Stopping the fill freezes the slider value, and GetCookingTierTag grades that frozen
            // value.
            StopAllCoroutines();
            OnClickNextStep();
        }

        public string GetCookingTierTag()
        {
            if (cookingProgressSlider == null)
            {
                // With no slider, the result counts as the lowest tier.
                return "C1";
            }

            float value = cookingProgressSlider.value;
            // With a 10 s duration, stopping before about 4.7 s gives C1, before about 6.7 s gives
            // C2, and any later stop gives C3.
            if (value < 0.71f) return "C1";
            if (value <= 1.0f) return "C2";

            return "C3";
        }
    }
}
