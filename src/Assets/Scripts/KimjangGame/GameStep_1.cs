/*
 * Runs the cabbage cutting step. Initialize resets the count and wires the cut button; each click
 * plays the cut trigger and raises the count, up to 30. Reaching 30 locks the button and, after a
 * configurable delay, calls GamePlay's next step. The final count is read back through GetScore
 * and GetWiltedSelectionCount, which both bucket it at 15 and 30.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Kimjang;

namespace KimjangGame
{
    /// <summary>
    /// 김장 단계 1: 배추 자르기(30회).
    /// </summary>
    public class GameStep_1 : MonoBehaviour
    {
        public const int RequiredCutCount = 30;
        private const string CutTrigger = "cut";

        [SerializeField]
        private Animator cabbageAnimator;

        [SerializeField]
        private Button cutButton;

        [SerializeField, Min(0f)]
        private float delayBeforeNextStepSeconds = 1f;

        [SerializeField]
        private TextMeshProUGUI cutCountText;

        [SerializeField]
        private TextMeshProUGUI remainingCutCountText;

        private int _cutCount;
        /// <summary>
        /// Handle to the pending delayed advance, kept so Initialize, a repeated finish or
        /// OnDisable can stop it and the step never advances twice.
        /// </summary>
        private Coroutine _advanceAfterDelayRoutine;

        public int GetCutCount()
        {
            return _cutCount;
        }

        /// <summary>
        /// 배추 자르기 횟수에 따른 점수 계산.
        /// 30회 이상: 40점, 15회 이상 30회 미만: 20점, 1회 이상 15회 미만: 10점.
        /// </summary>
        public static int GetScoreForCutCount(int cutCount)
        {
            if (cutCount >= RequiredCutCount)
            {
                return 40;
            }

            if (cutCount >= 15)
            {
                return 20;
            }

            if (cutCount > 0)
            {
                return 10;
            }

            // Zero or negative counts score 0; for example 14 cuts give 10 and 15 cuts give 20.
            return 0;
        }

        public void Initialize()
        {
            // Re-entering the step cancels a delayed advance left from a finished earlier run;
            // otherwise it could jump ahead during the new run.
            if (_advanceAfterDelayRoutine != null)
            {
                StopCoroutine(_advanceAfterDelayRoutine);
                _advanceAfterDelayRoutine = null;
            }

            _cutCount = 0;
            RefreshCutProgressVisuals();

            if (cutButton != null)
            {
                // Listeners are cleared before adding so repeated Initialize calls don't stack
                // handlers and count one click several times.
                cutButton.onClick.RemoveAllListeners();
                cutButton.onClick.AddListener(OnClickCut);
                cutButton.interactable = true;
            }
        }

        private void OnClickCut()
        {
            if (cutButton != null && !cutButton.interactable)
            {
                return;
            }

            // Caps the count at 30 even if a click arrives before the button's interactable flag
            // blocks it.
            if (_cutCount >= RequiredCutCount)
            {
                return;
            }

            if (cabbageAnimator != null)
            {
                cabbageAnimator.SetTrigger(CutTrigger);
            }

            _cutCount++;
            RefreshCutProgressVisuals();

            if (_cutCount >= RequiredCutCount)
            {
                if (cutButton != null)
                {
                    cutButton.interactable = false;
                }

                if (_advanceAfterDelayRoutine != null)
                {
                    StopCoroutine(_advanceAfterDelayRoutine);
                }

                _advanceAfterDelayRoutine = StartCoroutine(CoAdvanceToNextStepAfterDelay());
            }
        }

        private IEnumerator CoAdvanceToNextStepAfterDelay()
        {
            // WaitForSeconds uses scaled time, so the delay stretches or stops with
            // Time.timeScale.
            yield return new WaitForSeconds(delayBeforeNextStepSeconds);
            _advanceAfterDelayRoutine = null;
            GamePlay.instance.OnClickNextStep();
        }

        private void RefreshCutProgressVisuals()
        {
            if (cutCountText != null)
            {
                // The "00" format pads to two digits, so 7 cuts shows "07".
                cutCountText.text = Mathf.Clamp(_cutCount, 0, RequiredCutCount).ToString("00");
            }

            if (remainingCutCountText != null)
            {
                // Max keeps the remaining count at 0 or above; for example 12 cuts shows "18회".
                int remaining = Mathf.Max(0, RequiredCutCount - _cutCount);
                remainingCutCountText.text = remaining.ToString() + "회";
            }
        }

        public int GetScore()
        {
            return GetScoreForCutCount(_cutCount);
        }

        /// <summary>
        /// Same thresholds as the score: 30 cuts return 0, 15–29 return 1, fewer than 15 return 2.
        /// </summary>
        public int GetWiltedSelectionCount()
        {
            if (_cutCount >= RequiredCutCount)
            {
                return 0;
            }

            if (_cutCount >= 15)
            {
                return 1;
            }

            return 2;
        }

        private void OnDisable()
        {
            // Clearing the handle as well keeps it from pointing at a stopped coroutine, and a
            // hidden step never advances the game.
            if (_advanceAfterDelayRoutine != null)
            {
                StopCoroutine(_advanceAfterDelayRoutine);
                _advanceAfterDelayRoutine = null;
            }
        }
    }
}
