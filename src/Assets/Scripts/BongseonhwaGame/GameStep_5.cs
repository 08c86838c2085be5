/*
 * Counts nails wrapped with the bowl piece. When every slot has reported, it waits one second and
 * goes straight to the result through BongseonhwaGameManager, not through GamePlay. Initialize
 * stops a pending advance, resets the count and re-links the bowl and slots.
 */
using System.Collections;
using Bongseonhwa;
using UnityEngine;

namespace BongseonhwaGame
{
    /// <summary>
    /// 5단계(양파 껍질 뜸): 사발 조각을 손톱마다 드래그해 싸매고, 모두 싸매면 잠시 뒤 결과로 넘어갑니다.
    /// 손톱 슬롯은 드롭에 성공하면 SendMessage("NotifyNailDropSuccess")로 알립니다.
    /// </summary>
    public class GameStep_5 : MonoBehaviour
    {
        public BongseonhwaStep5BowlDragSource bowl;
        public BongseonhwaStep4NailDropSlot[] nailSlots;

        [SerializeField] private int _wrappedNailCount;
        private Coroutine _advanceCoroutine;

        public void Initialize()
        {
            // Stopping the old coroutine keeps a restarted step from jumping to the result on the
            // previous run's timer.
            if (_advanceCoroutine != null)
            {
                StopCoroutine(_advanceCoroutine);
                _advanceCoroutine = null;
            }

            _wrappedNailCount = 0;
            bowl.Configure();
            foreach (BongseonhwaStep4NailDropSlot slot in nailSlots)
            {
                slot.Configure(gameObject);
                slot.ResetForStep();
            }
        }

        private void NotifyNailDropSuccess()
        {
            _wrappedNailCount++;
            if (_wrappedNailCount < nailSlots.Length || _advanceCoroutine != null)
                return;

            _advanceCoroutine = StartCoroutine(AdvanceAfterDelay());
        }

        private IEnumerator AdvanceAfterDelay()
        {
            yield return new WaitForSeconds(1f);
            // The field is cleared before the call, so a later Initialize finds nothing to stop.
            _advanceCoroutine = null;
            BongseonhwaGameManager.instance.OnClickGameOver();
        }
    }
}
