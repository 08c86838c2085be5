/*
 * Handles the decoration step. Flowers chosen in Step 1 are shown as draggable items, and the
 * player drops each one into an empty slot. Initialize resets the items to their starting places,
 * copies each Step 1 choice (type and icon) onto the item with the same index, and wires every
 * slot back to this component. Each time a slot receives a flower that came from outside the
 * slots, it reports here. When the count equals the number of slots, input is locked and the game
 * advances after one second. Step 5 later reads the placed flowers in hierarchy order to copy
 * their sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Hwajeon;

namespace HwajeonGame
{
    public class GameStep_4 : MonoBehaviour
    {
        public Sprite[] flowerIconSprites;
        public GameObject[] selectedFlowerObjects;
        /// <summary>
        /// The length of this array is the number of placements needed to finish. A null entry is
        /// skipped during setup but still counts toward that length.
        /// </summary>
        public Transform[] dropFlowerObjects;
        public Transform decorationParent;

        /// <summary>
        /// Counts only first placements from outside the slots. Moving a flower from one slot to
        /// another is not reported, so it does not add to the count.
        /// </summary>
        [SerializeField] private int _placedDropCount;
        private Coroutine _advanceToStep5Coroutine;
        private CanvasGroup _canvasGroup;

        public void OnClickNextStep()
        {
            HwajeonGameManager.instance.OnClickGameOver();
        }

        /// <summary>
        /// Order matters: items are moved back to their starting parents before icons are set, and
        /// before slots are configured, so no slot still holds a flower from the previous round.
        /// </summary>
        public void Initialize()
        {
            EnsureCanvasGroup();
            // Unlocks input, because the last completed round left the CanvasGroup
            // non-interactable.
            SetInputLocked(false);

            _placedDropCount = 0;
            StopAdvanceToStep5IfPending();
            SetupDraggableFlowerObjects();
            ApplySelectedFlowerIconsFromStep1();
            SetupDropSlots();
        }

        /// <summary>
        /// Does nothing when no slots are configured. Otherwise the round completes when the count
        /// reaches the slot count.
        /// </summary>
        public void NotifyFlowerPlacedInDropSlot()
        {
            if (dropFlowerObjects == null || dropFlowerObjects.Length == 0)
            {
                return;
            }

            _placedDropCount++;
            // Example with 3 slots: the first and second calls return here; the third reaches the
            // lock. The coroutine check stops a second advance from being scheduled if a call
            // arrives while one is pending.
            if (_placedDropCount < dropFlowerObjects.Length || _advanceToStep5Coroutine != null)
            {
                return;
            }

            // Blocking raycasts on the whole step freezes dragging during the one-second wait, so
            // the placed flowers cannot be moved before Step 5 reads them.
            SetInputLocked(true);
            _advanceToStep5Coroutine = StartCoroutine(AdvanceToStep5AfterDelay());
        }

        private void EnsureCanvasGroup()
        {
            if (_canvasGroup != null)
            {
                return;
            }

            _canvasGroup = GetComponent<CanvasGroup>();
            if (_canvasGroup == null)
            {
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        private void SetInputLocked(bool locked)
        {
            EnsureCanvasGroup();
            _canvasGroup.interactable = !locked;
            _canvasGroup.blocksRaycasts = !locked;
        }

        private void StopAdvanceToStep5IfPending()
        {
            if (_advanceToStep5Coroutine == null)
            {
                return;
            }

            StopCoroutine(_advanceToStep5Coroutine);
            _advanceToStep5Coroutine = null;
        }

        /// <summary>
        /// Fixed one-second pause, then asks GamePlay for the next step. The handle is cleared
        /// first so a later Initialize does not stop a routine that has already finished.
        /// </summary>
        private IEnumerator AdvanceToStep5AfterDelay()
        {
            yield return new WaitForSeconds(1f);
            _advanceToStep5Coroutine = null;
            GamePlay.instance.OnClickNextStep();
        }

        public int GetSaealsimIndex()
        {
            return 0;
        }

        /// <summary>
        /// Step 4 장식: 전담 <see cref="HwajeonStep4FlowerDragItem"/>, 부모(계층) 순서대로.
        /// Step 5 오브젝트 이식용.
        /// </summary>
        public List<HwajeonStep4FlowerDragItem> GetDecorationFlowerDragItemsInHierarchyOrder()
        {
            List<HwajeonStep4FlowerDragItem> items = new List<HwajeonStep4FlowerDragItem>();
            if (decorationParent == null)
            {
                return items;
            }

            // The true argument includes inactive children. The search also covers
            // decorationParent itself, and results come back depth-first in hierarchy order, which
            // is the order Step 5 relies on.
            HwajeonStep4FlowerDragItem[] found = decorationParent.GetComponentsInChildren<HwajeonStep4FlowerDragItem>(true);
            for (int k = 0; k < found.Length; k++)
            {
                if (found[k] != null)
                {
                    items.Add(found[k]);
                }
            }
            return items;
        }

        /// <summary>계층 순서의 꽃 타입</summary>
        public List<HwajeonFlowerType> GetDecorationFlowerTypesInHierarchyOrder()
        {
            List<HwajeonStep4FlowerDragItem> items = GetDecorationFlowerDragItemsInHierarchyOrder();
            List<HwajeonFlowerType> types = new List<HwajeonFlowerType>(items.Count);
            for (int k = 0; k < items.Count; k++)
            {
                types.Add(items[k]._flowerType);
            }
            return types;
        }

        /// <summary>
        /// Pairs each selected object with the Step 1 flower type at the same index. It expects the
        /// Step 1 list to hold an entry for every object in selectedFlowerObjects.
        /// </summary>
        private void ApplySelectedFlowerIconsFromStep1()
        {
            if (selectedFlowerObjects == null)
            {
                return;
            }

            List<HwajeonFlowerType> selectedTypes = new List<HwajeonFlowerType>();
            // If GamePlay or Step 1 cannot be found, the list stays empty.
            if (GamePlay.instance != null)
            {
                GameStep_1 step1 = GamePlay.instance.GetComponentInChildren<GameStep_1>(true);
                if (step1 != null)
                {
                    selectedTypes = step1.GetSelectedFlowerTypes();
                }
            }

            for (int i = 0; i < selectedFlowerObjects.Length; i++)
            {
                GameObject selectedObject = selectedFlowerObjects[i];
                HwajeonFlowerType flowerType = selectedTypes[i];

                HwajeonStep4FlowerDragItem dragItem = selectedObject.GetComponent<HwajeonStep4FlowerDragItem>();
                dragItem._flowerType = flowerType;
                // The icon array is indexed by the enum's integer value, so flowerIconSprites must
                // be ordered to match HwajeonFlowerType.
                dragItem._flowerImage.sprite = flowerIconSprites[(int)flowerType];
                dragItem._flowerImage.SetNativeSize();
            }
        }

        /// <summary>
        /// Adds a drop-slot component to any placeholder that lacks one, then points every slot
        /// back at this step so its drops are counted.
        /// </summary>
        private void SetupDropSlots()
        {
            if (dropFlowerObjects == null)
            {
                return;
            }

            for (int i = 0; i < dropFlowerObjects.Length; i++)
            {
                Transform parent = dropFlowerObjects[i];
                if (parent == null)
                {
                    continue;
                }

                // Image/Raycast 대상 컨트롤러는 각 플레이스홀더 부모 자신이다.
                HwajeonStep4DropSlot slot = parent.GetComponent<HwajeonStep4DropSlot>();
                if (slot == null)
                {
                    slot = parent.gameObject.AddComponent<HwajeonStep4DropSlot>();
                }

                slot.Configure(this);
            }
        }

        /// <summary>
        /// Configure puts each item back under the parent and at the position it had in Awake,
        /// which undoes the previous round's drags.
        /// </summary>
        private void SetupDraggableFlowerObjects()
        {
            if (selectedFlowerObjects == null)
            {
                return;
            }

            for (int i = 0; i < selectedFlowerObjects.Length; i++)
            {
                GameObject selectedObject = selectedFlowerObjects[i];
                if (selectedObject == null)
                {
                    continue;
                }

                HwajeonStep4FlowerDragItem dragItem = selectedObject.GetComponent<HwajeonStep4FlowerDragItem>();
                dragItem.Configure();
            }
        }
    }
}
