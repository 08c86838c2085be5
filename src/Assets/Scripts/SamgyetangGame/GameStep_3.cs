/*
 * Runs the boiling step. Initialize picks one of two pot Animators, depending on whether
 * GameStep_2's ingredients include "초콜릿". A coroutine then fills a slider from 0 toward 1.5 over
 * SamgyetangGameManager.instance.cooking_duration seconds and passes the value to the fire and pot
 * Animators as "speedMultiplier". Stopping the cooking freezes the slider, and GetScore and
 * GetCookingTierTag grade that frozen value with the same thresholds.
 */
using System.Collections;
using Samgyetang;
using UnityEngine;
using UnityEngine.UI;

namespace SamgyetangGame
{
    public class GameStep_3 : MonoBehaviour
    {
        public Slider cookingProgressSlider;
        public Animator cookingPotAnimator;
        public Animator cookingPotAnimatorType2;
        public Animator fireAnimator;

        private Animator _selectedCookingPotAnimator;

        public void Initialize()
        {
            // A duration of zero or less is replaced by 10 seconds, which also keeps the division
            // in the fill loop away from zero.
            if (Samgyetang.SamgyetangGameManager.instance.cooking_duration <= 0)
            {
                Samgyetang.SamgyetangGameManager.instance.cooking_duration = 10;
            }

            _selectedCookingPotAnimator = ResolveCookingPotAnimator();
            StartCoroutine(FillCookingProgressSlider());
        }

        /// <summary>
        /// GameStep_2에서 고른 재료에 초콜릿이 포함되면 <see cref="cookingPotAnimatorType2"/>,
        /// 아니면 <see cref="cookingPotAnimator"/>를 사용한다.
        /// 사용하지 않는 쪽 오브젝트는 비활성화한다.
        /// </summary>
        private Animator ResolveCookingPotAnimator()
        {
            GameStep_2 step2 = GamePlay.instance.GetComponentInChildren<GameStep_2>(true);
            bool useChocolateType2 = step2 != null
                && step2.cookedIngredients != null
                && step2.cookedIngredients.Contains("초콜릿");

            // Whichever Animator is not chosen has its GameObject deactivated, so only one pot is
            // visible.
            Animator chosen = useChocolateType2 ? cookingPotAnimatorType2 : cookingPotAnimator;
            Animator other = useChocolateType2 ? cookingPotAnimator : cookingPotAnimatorType2;

            if (chosen != null)
            {
                chosen.gameObject.SetActive(true);
            }

            if (other != null)
            {
                other.gameObject.SetActive(false);
            }

            return chosen;
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private IEnumerator FillCookingProgressSlider()
        {
            if (cookingProgressSlider == null)
            {
                yield break;
            }

            // The scale runs past 1.0 so that over-cooking is possible. With a 10-second duration,
            // the value reaches 0.71 at about 4.7 s and 1.0 at about 6.7 s, the only window that
            // scores 30.
            cookingProgressSlider.maxValue = 1.5f;
            cookingProgressSlider.value = 0;

            float elapsedTime = 0f;
            float duration = Samgyetang.SamgyetangGameManager.instance.cooking_duration;
            while (elapsedTime < duration)
            {
                cookingProgressSlider.value = (elapsedTime / duration) * cookingProgressSlider.maxValue;
                elapsedTime += Time.deltaTime;
                yield return null;

                // The Animators receive the value set before this frame's wait, so they lag the
                // elapsed time by one frame.
                if (fireAnimator != null)
                {
                    fireAnimator.SetFloat("speedMultiplier", cookingProgressSlider.value);
                }

                if (_selectedCookingPotAnimator != null)
                {
                    _selectedCookingPotAnimator.SetFloat("speedMultiplier", cookingProgressSlider.value);
                }
            }
            // If cooking is never stopped, the slider ends at 1.5, which grades as C3 and 10
            // points.
            cookingProgressSlider.value = cookingProgressSlider.maxValue;
        }

        public void OnClickNextStep()
        {
            Samgyetang.SamgyetangGameManager.instance.PlaySound(Samgyetang.SamgyetangGameManager.SoundType.Button);
            GamePlay.instance.OnClickNextStep();
        }

        public void OnClickStopCooking()
        {
            Samgyetang.SamgyetangGameManager.instance.PlaySound(Samgyetang.SamgyetangGameManager.SoundType.Button);
            // StopAllCoroutines freezes the slider at its current value before advancing;
            // OnClickNextStep does not stop the fill itself.
            StopAllCoroutines();
            GamePlay.instance.OnClickNextStep();
        }

        public int GetScore()
        {
            float currentValue = cookingProgressSlider.value;

            // Both ends score 10; only 0.71 <= value <= 1.0 scores 30.
            if (currentValue < 0.71f)
            {
                return 10; // 덜 조리됨 (0.71 미만)
            }
            else if (currentValue <= 1.0f)
            {
                return 30; // 딱 맞게 조리됨 (초록색 구간)
            }
            else
            {
                return 10; // 과하게 조리됨 (1.0 초과)
            }
        }

        /// <summary>
        /// 끓이기 진행도에 따른 태그:
        /// - 0.71 미만 → C1 (덜 익음)
        /// - 0.71 ~ 1.0 → C2 (알맞음)
        /// - 1.0 초과 → C3 (너무 익음)
        /// </summary>
        public string GetCookingTierTag()
        {
            // Falls back to 1.5 when maxValue is not positive; the clamp keeps values outside the
            // slider's range within the tag thresholds.
            float max = cookingProgressSlider.maxValue > 0f ? cookingProgressSlider.maxValue : 1.5f;
            float v = Mathf.Clamp(cookingProgressSlider.value, 0f, max);

            if (v < 0.71f)
            {
                return "C1";
            }

            if (v <= 1f)
            {
                return "C2";
            }

            return "C3";
        }
    }
}
