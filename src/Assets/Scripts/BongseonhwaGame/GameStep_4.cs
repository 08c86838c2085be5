/*
 * Counts successful nail drops for the bowl step. Once the count reaches the number of slots, it
 * waits one second and moves play on through GamePlay.instance.OnClickNextStep. Initialize cancels
 * any pending advance, zeroes the count and re-links the bowl and every slot to this step.
 */
using System.Collections;
using Bongseonhwa;
using UnityEngine;

namespace BongseonhwaGame
{
    /// <summary>
    /// 4단계「사발로 갈기」: 사발을 손톱마다 드래그해 물들이고, 모두 물들이면 잠시 뒤 다음 단계로 넘어갑니다.
    /// 손톱 슬롯은 드롭에 성공하면 SendMessage("NotifyNailDropSuccess")로 알립니다.
    /// </summary>
    public class GameStep_4 : MonoBehaviour
    {
        public BongseonhwaStep4BowlDragSource bowl;
        public BongseonhwaStep4NailDropSlot[] nailSlots;

        [SerializeField] private int _paintedNailCount;
        private Coroutine _advanceCoroutine;

        public void Initialize()
        {
            if (_advanceCoroutine != null)
            {
                StopCoroutine(_advanceCoroutine);
                _advanceCoroutine = null;
            }

            _paintedNailCount = 0;
            bowl.Configure(this);
            foreach (BongseonhwaStep4NailDropSlot slot in nailSlots)
            {
                // Each slot gets this object as the receiver of its success message.
                slot.Configure(gameObject);
                slot.ResetForStep();
            }
        }

        private void NotifyNailDropSuccess()
        {
            _paintedNailCount++;
            // With 5 slots, the fifth drop starts the delay; any further drop finds the coroutine
            // set and returns.
            if (_paintedNailCount < nailSlots.Length || _advanceCoroutine != null)
                return;

            _advanceCoroutine = StartCoroutine(AdvanceAfterDelay());
        }

        private IEnumerator AdvanceAfterDelay()
        {
            yield return new WaitForSeconds(1f);
            _advanceCoroutine = null;
            GamePlay.instance.OnClickNextStep();
        }
    }
}
