/*
 * Runs a cabbage-dropping step. Initialize finds every Image under the source root, gives each one
 * a drag component that reports back through HandleDrop, and hides the bowl images. A drop counts
 * only when the pointer lands inside the bowl rect and the item has not been used yet; each
 * accepted drop reveals the next bowl image in list order. When the count reaches the list size,
 * the water animator gets its Stop trigger and one delayed coroutine hands control to GamePlay's
 * next step. GetScore and GetCookingTierTag read the same drop count afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using Kimjang;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace KimjangGame
{
    /// <summary>
    /// Step 3: 배추 담기
    /// - 각 배추 Image에 Step3CabbageDragItem 부착
    /// - bowlDropArea 판정 성공 시 순차 활성화 + Stop 트리거
    /// - 5번 성공 후 지연 시작으로 다음 스텝 진행
    /// </summary>
    public class GameStep_3 : MonoBehaviour
    {
        [Header("Drag Source (5개의 배추 이미지 부모)")]
        [SerializeField] private Transform cabbageSourceRoot;

        [Header("Drop Target (빈 그릇 RectTransform)")]
        [SerializeField] private RectTransform bowlDropArea;

        [Header("드롭 성공 시 순차 Active될 배추 이미지(5개)")]
        [SerializeField] private List<GameObject> bowlCabbageSequence = new List<GameObject>();

        [SerializeField]
        [Min(0f)]
        private float delayBeforeNextStepSeconds = 1.5f;

        public Animator waterActionAnimator;

        private readonly List<Step3CabbageDragItem> _dragItems = new List<Step3CabbageDragItem>();
        private Canvas _rootCanvas;
        /// <summary>
        /// Number of accepted drops so far; it is also the next index into bowlCabbageSequence.
        /// </summary>
        private int _acceptedDropCount;
        /// <summary>
        /// Handle of the pending advance coroutine; a non-null value means the step change is
        /// already scheduled, so it is not started twice.
        /// </summary>
        private Coroutine _advanceRoutine;

        public void Initialize()
        {
            if (_advanceRoutine != null)
            {
                StopCoroutine(_advanceRoutine);
                _advanceRoutine = null;
            }

            _acceptedDropCount = 0;
            // The canvas must be resolved before CacheDragItems, which passes it to every item's
            // Configure.
            ResolveRootCanvas();
            // Items cached by a previous run are sent home before the list is cleared and rebuilt
            // below; on the first call the list is empty and this does nothing.
            _dragItems.ForEach(item => item.ReturnToOrigin());
            CacheDragItems();
            ResetDropSequenceVisuals();
            ResetDragItems();
        }

        public void OnClickNextStep()
        {
            GamePlay.instance.OnClickNextStep();
        }

        public int GetScore()
        {
            // Full marks need every sequence image filled: with five images, five drops give 30
            // and four give 10. An empty list always gives 10.
            if (_acceptedDropCount >= bowlCabbageSequence.Count && bowlCabbageSequence.Count > 0)
                return 30;

            return 10;
        }

        public string GetCookingTierTag()
        {
            return _acceptedDropCount > 0 ? "C2" : "C1";
        }

        private void ResolveRootCanvas()
        {
            _rootCanvas = GetComponentInParent<Canvas>();
        }

        private void CacheDragItems()
        {
            _dragItems.Clear();

            if (cabbageSourceRoot == null)
                return;

            Image[] images = cabbageSourceRoot.GetComponentsInChildren<Image>(true);
            for (int i = 0; i < images.Length; i++)
            {
                Image image = images[i];
                if (image == null)
                    continue;

                // Reuses an existing component so that repeated Initialize calls do not stack
                // duplicates on the same image.
                Step3CabbageDragItem item = image.GetComponent<Step3CabbageDragItem>();
                if (item == null)
                    item = image.gameObject.AddComponent<Step3CabbageDragItem>();

                item.Configure(this, _rootCanvas);
                _dragItems.Add(item);
            }
        }

        private void ResetDropSequenceVisuals()
        {
            for (int i = 0; i < bowlCabbageSequence.Count; i++)
            {
                if (bowlCabbageSequence[i] != null)
                    bowlCabbageSequence[i].SetActive(false);
            }
        }

        private void ResetDragItems()
        {
            for (int i = 0; i < _dragItems.Count; i++)
            {
                if (_dragItems[i] != null)
                    _dragItems[i].ResetState();
            }
        }

        public void HandleDrop(Step3CabbageDragItem dragItem, PointerEventData eventData)
        {
            if (dragItem == null)
                return;

            // The bounds check runs before the consumed check, so an item dropped outside the bowl
            // is sent back to its origin whether or not it was already used.
            if (!IsPointerInsideBowl(eventData))
            {
                dragItem.ReturnToOrigin();
                return;
            }

            // A consumed item dropped into the bowl again is ignored, so it cannot count twice.
            if (dragItem.IsConsumed)
                return;

            dragItem.MarkConsumedAndLockToDropArea(bowlDropArea);
            ActivateNextBowlCabbage();
        }

        private bool IsPointerInsideBowl(PointerEventData eventData)
        {
            if (bowlDropArea == null || eventData == null)
                return false;

            // pressEventCamera is the camera of the press; for a Screen Space Overlay canvas it is
            // null, which the containment test accepts.
            Camera eventCamera = eventData.pressEventCamera;
            return RectTransformUtility.RectangleContainsScreenPoint(bowlDropArea, eventData.position, eventCamera);
        }

        private void ActivateNextBowlCabbage()
        {
            // Once the count equals the list size, HandleDrop still locks further items into the
            // bowl, but they reveal nothing and add nothing.
            if (_acceptedDropCount < 0 || _acceptedDropCount >= bowlCabbageSequence.Count)
                return;

            GameObject target = bowlCabbageSequence[_acceptedDropCount];
            if (target != null)
                target.SetActive(true);

            _acceptedDropCount++;
            // Both completion actions fire only on the drop that brings the count to the list
            // size. With five images, the fifth drop triggers Stop and schedules the advance.
            if (bowlCabbageSequence.Count > 0 && _acceptedDropCount >= bowlCabbageSequence.Count && waterActionAnimator != null)
            {
                waterActionAnimator.SetTrigger("Stop");
            }

            if (bowlCabbageSequence.Count > 0 && _acceptedDropCount >= bowlCabbageSequence.Count && _advanceRoutine == null)
            {
                _advanceRoutine = StartCoroutine(CoAdvanceAfterDelay());
            }
        }

        private IEnumerator CoAdvanceAfterDelay()
        {
            yield return new WaitForSeconds(delayBeforeNextStepSeconds);
            // The handle is cleared before moving on, so later checks see no pending advance.
            _advanceRoutine = null;
            OnClickNextStep();
        }

        private void OnDisable()
        {
            // Clearing the handle keeps it consistent with the stopped coroutine, so a later
            // completion can schedule a new advance.
            if (_advanceRoutine != null)
            {
                StopCoroutine(_advanceRoutine);
                _advanceRoutine = null;
            }
        }
    }
}
