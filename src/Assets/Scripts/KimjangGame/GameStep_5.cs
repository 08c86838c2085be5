/*
 * Runs the seasoning step. Initialize resets the drop count, hides the first child of every reveal
 * slot parent, and attaches a drag source to the tub image, configured with this step and the
 * resolved canvas. TryProcessDropOnZone counts a drop only when the pointer is inside the drop
 * zone. It then reveals the slot for that drop and, on the fifth drop, schedules a delayed call to
 * KimjangGameManager's game over. The getters turn the same count into a completion flag, list
 * indices and a slider value.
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
    /// Step 5: 양념하기 — 양념통(Image)을 Drop 영역(RectTransform)에 드롭하여 5회 성공 시 게임 종료로 이동합니다.
    /// </summary>
    public class GameStep_5 : MonoBehaviour
    {
        private const int RequiredSuccessfulDrops = 5;

        [Header("드래그 소스 (양념통 Image)")]
        [SerializeField] private Image seasoningTubImage;

        [Header("드롭 판정 영역 (Image RectTransform)")]
        [SerializeField] private RectTransform seasoningDropZoneRect;

        /// <summary>
        /// 드롭 성공 시 순서대로: 각 부모의 첫 번째 자식을 SetActive(true)
        /// </summary>
        [Tooltip("드롭 성공 시 순서대로: 각 부모의 첫 번째 자식을 SetActive(true)")]
        [SerializeField] private List<Transform> seasoningDropSlotParents = new List<Transform>();

        [SerializeField]
        [Min(0f)]
        private float delayBeforeGameOverSeconds = 1f;

        private Canvas _rootCanvas;

        /// <summary>
        /// Number of counted drops, from 0 to 5; it is also the index of the next slot parent to
        /// reveal.
        /// </summary>
        private int _completedDrops;
        private Coroutine _gameOverRoutine;

        /// <summary>
        /// 드롭에 5회 성공했으면 스텝 완료.
        /// </summary>
        public bool IsSeasoningStepComplete()
        {
            return _completedDrops >= RequiredSuccessfulDrops;
        }

        /// <summary>
        /// C1~C5 오브젝트 인덱스용 (0=빈 상태).
        /// </summary>
        public int GetCookingLevel()
        {
            // Example: zero drops give 0, three give 3, and both four and five give 4.
            return Mathf.Clamp(_completedDrops, 0, 4);
        }

        /// <summary>
        /// finalObjectsList / completeObjects 등 리스트 인덱스용. 각 드롭마다 해당 단계(1~5)에 대응.
        /// </summary>
        public int GetFinalObjectsListIndex(int listCount)
        {
            if (listCount <= 0)
                return 0;

            // The drop count minus one, clamped into the list: three drops with five entries give
            // index 2, and zero drops still give 0.
            return Mathf.Clamp(_completedDrops - 1, 0, listCount - 1);
        }

        /// <summary>
        /// 슬라이더 연출용: 0 ~ 1.5 구간을 드롭 횟수에 따라 나눔.
        /// 예) 1회 → 0.3, 2회 → 0.6, …, 5회 → 1.5 (각 단계 +0.3)
        /// </summary>
        private const float SliderMaxForScoreMapping = 1.5f;

        public float GetCookingProgressSliderValue()
        {
            // The float cast avoids integer division, which would make every count below five
            // yield 0.
            return SliderMaxForScoreMapping * Mathf.Clamp01(_completedDrops / (float)RequiredSuccessfulDrops);
        }

        public void Initialize()
        {
            if (_gameOverRoutine != null)
            {
                StopCoroutine(_gameOverRoutine);
                _gameOverRoutine = null;
            }

            _completedDrops = 0;
            ResolveRootCanvas();
            ResetRevealObjects();
            // Runs after ResolveRootCanvas so that the drag source is configured with the resolved
            // canvas.
            EnsureDragSource();
        }

        /// <summary>
        /// Step5SeasoningDragSource의 성공 판정과 동일 조건으로 드롭 처리 (카운트·프리팹 reveal).
        /// </summary>
        public bool TryProcessDropOnZone(PointerEventData eventData)
        {
            // A sixth or later drop returns false and changes nothing, so the count never passes
            // five.
            if (eventData == null || seasoningDropZoneRect == null || _completedDrops >= RequiredSuccessfulDrops)
                return false;

            Camera eventCamera = eventData.pressEventCamera;
            if (!RectTransformUtility.RectangleContainsScreenPoint(seasoningDropZoneRect, eventData.position, eventCamera))
                return false;

            // The reveal uses the count before it is incremented: the first drop shows slot parent
            // 0 and the fifth shows slot parent 4.
            ActivateRevealForDropIndex(_completedDrops);
            _completedDrops++;

            // Only the drop that reaches five schedules the game-over call; the handle check keeps
            // it from being started twice.
            if (_completedDrops >= RequiredSuccessfulDrops && _gameOverRoutine == null)
            {
                _gameOverRoutine = StartCoroutine(CoGameOverAfterDelay());
            }

            return true;
        }

        private IEnumerator CoGameOverAfterDelay()
        {
            yield return new WaitForSeconds(delayBeforeGameOverSeconds);
            // Cleared before the call so that the handle no longer names a finished coroutine.
            _gameOverRoutine = null;
            KimjangGameManager.instance.OnClickGameOver();
        }

        public void OnClickNextStep()
        {
            // Goes to game over immediately, without checking the drop count.
            KimjangGameManager.instance.OnClickGameOver();
        }

        private void ResolveRootCanvas()
        {
            _rootCanvas = GetComponentInParent<Canvas>();
            // Falls back to the tub image's canvas when this object has no Canvas above it.
            if (_rootCanvas == null && seasoningTubImage != null)
            {
                _rootCanvas = seasoningTubImage.GetComponentInParent<Canvas>();
            }
        }

        private void ResetRevealObjects()
        {
            for (int i = 0; i < seasoningDropSlotParents.Count; i++)
            {
                Transform slotParent = seasoningDropSlotParents[i];
                if (slotParent == null)
                    continue;

                if (slotParent.childCount <= 0)
                    continue;

                slotParent.GetChild(0).gameObject.SetActive(false);
            }
        }

        private void ActivateRevealForDropIndex(int dropIndex)
        {
            if (dropIndex < 0 || dropIndex >= seasoningDropSlotParents.Count)
                return;

            Transform slotParent = seasoningDropSlotParents[dropIndex];
            if (slotParent == null || slotParent.childCount <= 0)
                return;

            slotParent.GetChild(0).gameObject.SetActive(true);
        }

        private void EnsureDragSource()
        {
            if (seasoningTubImage == null)
                return;

            KimjangStep5SeasoningDragSource source = seasoningTubImage.GetComponent<KimjangStep5SeasoningDragSource>();
            // Reusing an existing component keeps repeated Initialize calls from stacking copies.
            if (source == null)
                source = seasoningTubImage.gameObject.AddComponent<KimjangStep5SeasoningDragSource>();

            source.Configure(this, _rootCanvas);
        }

        private void OnDisable()
        {
            if (_gameOverRoutine != null)
            {
                StopCoroutine(_gameOverRoutine);
                _gameOverRoutine = null;
            }
        }
    }
}
