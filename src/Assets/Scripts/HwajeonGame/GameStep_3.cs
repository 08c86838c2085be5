/*
 * Runs a two-phase ingredient choice. Any seasoning click (sugar, salt, cinnamon) records the pick
 * and plays its animator trigger. The first such click also moves the phase from Seasoning to
 * Water. Seasoning clicks keep working until the phase is Done. In the Water phase a single water
 * or milk click ends the choice: it sets the phase to Done and starts a routine that waits, shows
 * a final image picked by whether cinnamon was chosen, then asks GamePlay for the next step.
 * Initialize must run before each play to clear the picks and hide the final image; score and tier
 * are read from the picks afterwards.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Hwajeon;
using UnityEngine.EventSystems;

namespace HwajeonGame
{
    public class GameStep_3 : MonoBehaviour
    {
        /// <summary>
        /// Phases only move forward (Seasoning → Water → Done). Only Initialize sets the phase back
        /// to Seasoning.
        /// </summary>
        private enum InternalPhase
        {
            Seasoning,
            Water,
            Done
        }

        [Header("Animators")]
        [SerializeField] private Animator seasoningAnimator;
        [SerializeField] private Animator waterAnimator;

        /// <summary>
        /// Serialized so the current phase shows in the Inspector. Initialize overwrites it, so a
        /// value set in the scene does not survive the start of play.
        /// </summary>
        [SerializeField] private InternalPhase _phase;
        private Coroutine _advanceRoutine;
        private bool _pickedSugar;
        private bool _pickedSalt;
        private bool _pickedCinnamon;
        private bool _pickedWater;
        private bool _pickedMilk;

        /// <summary>
        /// Wait before the final image appears. The image then stays up for a further fixed 0.5 s
        /// before the step advances.
        /// </summary>
        [SerializeField, Min(0f)] private float delayBeforeStep4Seconds = 1.5f;

        public bool HasSelectedSugar => _pickedSugar;
        public bool HasSelectedSalt => _pickedSalt;
        public bool HasSelectedCinnamon => _pickedCinnamon;
        public bool HasSelectedWater => _pickedWater;
        public bool HasSelectedMilk => _pickedMilk;
        
        public Sprite[] finalSprites;
        public Image finalImage;

        /// <summary>
        /// Stops any pending advance first, so a routine left over from an earlier round cannot
        /// call the next step after the reset.
        /// </summary>
        public void Initialize()
        {
            if (_advanceRoutine != null)
            {
                StopCoroutine(_advanceRoutine);
                _advanceRoutine = null;
            }

            _phase = InternalPhase.Seasoning;
            _pickedSugar = false;
            _pickedSalt = false;
            _pickedCinnamon = false;
            _pickedWater = false;
            _pickedMilk = false;

            finalImage.enabled = false;
        }

        /// <summary>
        /// Seasoning is still accepted during the Water phase; only Done blocks it. Sugar, salt and
        /// cinnamon can therefore all be picked, in any order, before water or milk.
        /// </summary>
        public void OnClickSeasoningSugar()
        {
            if (_phase == InternalPhase.Done)
            {
                return;
            }

            _pickedSugar = true;
            if (seasoningAnimator != null)
            {
                seasoningAnimator.SetTrigger("Sugar");
            }

            // Only the first seasoning click changes the phase. Later calls return early because
            // the phase is no longer Seasoning.
            TryAdvanceFromSeasoningPhase();
        }

        public void OnClickSeasoningSalt()
        {
            if (_phase == InternalPhase.Done)
            {
                return;
            }

            _pickedSalt = true;
            if (seasoningAnimator != null)
            {
                seasoningAnimator.SetTrigger("Salt");
            }

            TryAdvanceFromSeasoningPhase();
        }

        public void OnClickSeasoningCinnamon()
        {
            if (_phase == InternalPhase.Done)
            {
                return;
            }

            _pickedCinnamon = true;
            if (seasoningAnimator != null)
            {
                seasoningAnimator.SetTrigger("Cinnamon");
            }

            TryAdvanceFromSeasoningPhase();
        }

        /// <summary>
        /// Water and milk exclude each other: whichever is clicked first sets Done, and the phase
        /// check then rejects the other.
        /// </summary>
        public void OnClickWater()
        {
            if (_phase != InternalPhase.Water)
            {
                return;
            }

            _pickedWater = true;
            if (waterAnimator != null)
            {
                waterAnimator.SetTrigger("Water");
            }

            // Done is set before the coroutine starts, so repeated clicks during the delay are
            // rejected and cannot queue a second advance.
            _phase = InternalPhase.Done;
            if (_advanceRoutine != null)
            {
                StopCoroutine(_advanceRoutine);
            }

            _advanceRoutine = StartCoroutine(CoAdvanceAfterWaterAnimation());
        }

        public void OnClickMilk()
        {
            if (_phase != InternalPhase.Water)
            {
                return;
            }

            _pickedMilk = true;
            if (waterAnimator != null)
            {
                waterAnimator.SetTrigger("Milk");
            }

            _phase = InternalPhase.Done;
            if (_advanceRoutine != null)
            {
                StopCoroutine(_advanceRoutine);
            }

            _advanceRoutine = StartCoroutine(CoAdvanceAfterWaterAnimation());
        }

        /// <summary>
        /// Shows the finished dish and then advances. Stopping this routine (through Initialize or
        /// OnDisable) before it ends means the next step is never requested from here.
        /// </summary>
        private System.Collections.IEnumerator CoAdvanceAfterWaterAnimation()
        {
            yield return new WaitForSeconds(delayBeforeStep4Seconds);
            // The sprite depends only on cinnamon: index 1 if cinnamon was picked, otherwise index
            // 0. Sugar, salt, water and milk do not affect it.
            if (_pickedCinnamon)
            {
                finalImage.sprite = finalSprites[1];
            }
            else
            {
                finalImage.sprite = finalSprites[0];
            }

            finalImage.enabled = true;

            yield return new WaitForSeconds(0.5f);
            
            // Cleared before calling GamePlay, so nothing it triggers sees a stale handle for a
            // routine that has finished.
            _advanceRoutine = null;
            GamePlay.instance.OnClickNextStep();
        }

        /// <summary>
        /// Called by every seasoning click, but only the first one in a round gets past the phase
        /// check. It then opens the Water phase and sets the water animator to Idle.
        /// </summary>
        private void TryAdvanceFromSeasoningPhase()
        {
            if (_phase != InternalPhase.Seasoning)
            {
                return;
            }

            _phase = InternalPhase.Water;
            waterAnimator.SetTrigger("Idle");
        }

        public void OnClickNextStep()
        {
            GamePlay.instance.OnClickNextStep();
        }

        /// <summary>
        /// 30 only when water, sugar and salt were all picked; cinnamon is ignored. For example,
        /// sugar + salt + milk gives 10, and sugar + salt + cinnamon + water gives 30.
        /// </summary>
        public int GetScore()
        {
            if (_pickedWater && _pickedSugar && _pickedSalt)
            {
                return 30;
            }
            return 10;
        }

        /// <summary>
        /// Returns "C2" whenever water was picked, with or without seasonings. A round that ended
        /// with milk, or never reached water, returns "C1".
        /// </summary>
        public string GetCookingTierTag()
        {
            if (_pickedWater && _pickedSugar && _pickedSalt)
            {
                return "C2";
            }
            if (_pickedWater)
            {
                return "C2";
            }
            return "C1";
        }

        /// <summary>
        /// Stops a pending advance when the object is disabled, so the step does not move on while
        /// hidden.
        /// </summary>
        private void OnDisable()
        {
            if (_advanceRoutine != null)
            {
                StopCoroutine(_advanceRoutine);
                _advanceRoutine = null;
            }
        }
    }
}
