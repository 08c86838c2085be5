/*
 * Plays a ten-second cooking animation and records how far it got. Initialize first copies the
 * decoration sprites placed in Step 4, by position, onto this step's images, then starts a
 * coroutine. Each frame the coroutine moves a slider from 0 to 1.5, feeds that value to the fire
 * animator as its speed, and fires the frying-pan level triggers as the value crosses fixed
 * thresholds. The stop button, or the object being disabled, ends the coroutine early;
 * cookingLevel keeps the last stage reached. The stop button then ends the game through the game
 * manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Hwajeon;

namespace HwajeonGame
{
    public class GameStep_5 : MonoBehaviour
    {
        private const float CookingDurationSeconds = 10f;
        /// <summary>10초에 걸쳐 0 → 1.5</summary>
        private const float CookingSliderMax = 1.5f;

        public List<Image> decorationImages;
        public Animator frypanAnimator;
        public Animator fireAnimator;

        /// <summary>
        /// One trigger per cooking stage. The number of entries sets the stage count and the
        /// spacing of the thresholds.
        /// </summary>
        private static readonly string[] CookingLevelTriggers =
        {
            "Level_1",
            "Level_2",
            "Level_3",
            "Level_4"
        };

        /// <summary>
        /// Hashed once so the per-frame SetFloat call does not look up the parameter name each
        /// time.
        /// </summary>
        private static readonly int FireSpeedMultiplierHash = Animator.StringToHash("speedMultiplier");

        /// <summary>
        /// Last stage reached, from 1 to 4, or 0 before the first frame. Stopping early leaves it
        /// at whatever stage had been reached.
        /// </summary>
        private int cookingLevel;
        private Coroutine _cookingCoroutine;
        /// <summary>
        /// Highest stage already triggered. It keeps each trigger from firing more than once per
        /// run.
        /// </summary>
        private int _lastTriggeredCookingStage;

        public Slider cookingProgressSlider;

        public int GetCookingLevel()
        {
            return cookingLevel;
        }

        /// <summary>예전 외부 프리팹 인덱스 호환용.</summary>
        public int GetFinalObjectsListIndex(int listCount)
        {
            if (listCount <= 0)
            {
                return 0;
            }

            // Maps stage to a zero-based index and clamps it to the list. Examples: level 3 with
            // listCount 4 gives 2; level 0 gives 0; level 4 with listCount 2 is clamped to 1.
            int idx = cookingLevel > 0 ? cookingLevel - 1 : 0;
            return Mathf.Clamp(idx, 0, listCount - 1);
        }

        public float GetCookingProgressSliderValue()
        {
            if (cookingProgressSlider == null)
            {
                return 0f;
            }
            return cookingProgressSlider.value;
        }

        public void Initialize()
        {
            // Sprites are copied before cooking starts, so the decorations are already shown
            // during the animation.
            ApplyDecorationSpritesFromStep4();
            StartCookingPresentation();
        }

        private void OnDisable()
        {
            StopCookingPresentation();
        }

        /// <summary>버튼 「조리 중단」 - 프로그레스 정지 후 마무리 연출로 진행</summary>
        public void OnClickStopCooking()
        {
            // Stopping first keeps the coroutine from firing further stages after the game-over
            // call.
            StopCookingPresentation();
            OnClickNextStep();
        }

        private void StartCookingPresentation()
        {
            // Stopping any earlier run before resetting keeps two routines from writing the slider
            // and triggers at once.
            StopCookingPresentation();

            cookingLevel = 0;
            _lastTriggeredCookingStage = 0;

            if (cookingProgressSlider != null)
            {
                cookingProgressSlider.minValue = 0f;
                cookingProgressSlider.maxValue = CookingSliderMax;
                cookingProgressSlider.value = 0f;
            }

            // Sets the fire speed to 0 straight away, so the fire starts still instead of keeping
            // the speed from a previous run.
            ApplyFireSpeedFromSliderValue(0f);
            _cookingCoroutine = StartCoroutine(CookingPresentationRoutine());
        }

        private void StopCookingPresentation()
        {
            if (_cookingCoroutine != null)
            {
                StopCoroutine(_cookingCoroutine);
                _cookingCoroutine = null;
            }
        }

        private IEnumerator CookingPresentationRoutine()
        {
            float elapsed = 0f;
            while (elapsed < CookingDurationSeconds)
            {
                elapsed += Time.deltaTime;
                // Progress is based on frame time. Clamping keeps the slider at or below 1.5 when
                // the last frame passes 10 s.
                float t = Mathf.Clamp01(elapsed / CookingDurationSeconds);
                float sliderValue = t * CookingSliderMax;

                if (cookingProgressSlider != null)
                {
                    cookingProgressSlider.value = sliderValue;
                }

                ApplyFireSpeedFromSliderValue(sliderValue);

                TryTriggerCookingStages(sliderValue);

                yield return null;
            }

            // Sets the exact end value after the loop, so the slider, the fire speed and the final
            // stage all finish at the maximum.
            if (cookingProgressSlider != null)
            {
                cookingProgressSlider.value = CookingSliderMax;
            }
            ApplyFireSpeedFromSliderValue(CookingSliderMax);
            TryTriggerCookingStages(CookingSliderMax);

            _cookingCoroutine = null;
        }

        /// <summary>10초 동안 순서대로 네 번 프라이팬 트리거</summary>
        private void TryTriggerCookingStages(float sliderValue)
        {
            // With 4 triggers the interval is 1.5 / 4 = 0.375, so the thresholds are 0, 0.375,
            // 0.75 and 1.125. These are reached at 0 s, 2.5 s, 5 s and 7.5 s. Level_1 therefore
            // fires on the first frame.
            float interval = CookingSliderMax / CookingLevelTriggers.Length;

            for (int stage = 1; stage <= CookingLevelTriggers.Length; stage++)
            {
                float threshold = (stage - 1) * interval;
                // The small tolerance lets a value that lands just under a threshold through float
                // rounding still count as reaching it.
                if (sliderValue + 1e-5f < threshold)
                {
                    continue;
                }

                // The loop does not stop at the first match. If one long frame crosses several
                // thresholds, every stage it passed fires in order within this call.
                if (_lastTriggeredCookingStage >= stage)
                {
                    continue;
                }

                cookingLevel = stage;
                _lastTriggeredCookingStage = stage;
                if (frypanAnimator != null)
                {
                    frypanAnimator.SetTrigger(CookingLevelTriggers[stage - 1]);
                }
            }
        }

        private void ApplyFireSpeedFromSliderValue(float sliderValue)
        {
            if (fireAnimator == null)
            {
                return;
            }
            // The slider value is used directly as the speed multiplier, so the fire goes from 0
            // to 1.5 times its normal speed.
            fireAnimator.SetFloat(FireSpeedMultiplierHash, sliderValue);
        }

        public void OnClickNextStep()
        {
            HwajeonGameManager.instance.OnClickGameOver();
        }

        /// <summary>
        /// Leaves the images as they are if there is nothing to fill or Step 4 cannot be found.
        /// </summary>
        private void ApplyDecorationSpritesFromStep4()
        {
            if (decorationImages == null || decorationImages.Count == 0 || GamePlay.instance == null)
            {
                return;
            }

            GameStep_4 step4 = GamePlay.instance.GetComponentInChildren<GameStep_4>(true);
            if (step4 == null)
            {
                return;
            }

            // 장식 판: 에디터 순서대로 스프라이트 이식
            List<HwajeonStep4FlowerDragItem> sourceItems = step4.GetDecorationFlowerDragItemsInHierarchyOrder();
            // Pairs images and Step 4 items by index only as far as the shorter list goes. Extra
            // images keep their current sprite, and extra flowers are not shown.
            int n = Mathf.Min(decorationImages.Count, sourceItems.Count);
            for (int i = 0; i < n; i++)
            {
                Image target = decorationImages[i];
                HwajeonStep4FlowerDragItem item = sourceItems[i];
                if (target == null || item == null || item._flowerImage == null)
                {
                    continue;
                }

                Debug.Log($"ApplyDecorationSpritesFromStep4: {item._flowerType} {item._flowerImage.sprite}");

                target.sprite = item._flowerImage.sprite;
                target.SetNativeSize();
            }
        }
    }
}
