/*
 * Marks one layer anchor over the doll image for a single DressupCategory and holds the draggable
 * item placed there. IsOccupied just checks that this reference is non-null, and SetOccupant and
 * ClearOccupant are the only ways to change it.
 */
using UnityEngine;

namespace Dressup
{
    /// <summary>
    /// 중앙 인형 이미지 위에 배치하는 레이어별 앵커.
    /// </summary>
    public class DressupLayerSlot : MonoBehaviour
    {
        [Tooltip("이 앵커에 올릴 수 있는 파츠 종류")]
        public DressupCategory category;

        [Tooltip("배치 후 RectTransform anchoredPosition (기본 0,0)")]
        public Vector2 placementAnchoredPosition = Vector2.zero;

        [Tooltip("배치 후 native size 적용 여부")]
        public bool applyNativeSizeOnPlace = true;

        DressupDraggableItem _occupant;

        public bool IsOccupied => _occupant != null;
        public DressupDraggableItem Occupant => _occupant;

        public void SetOccupant(DressupDraggableItem item)
        {
            _occupant = item;
        }

        public void ClearOccupant()
        {
            _occupant = null;
        }

        /// <summary>이 슬롯 GameObject의 Transform.</summary>
        public Transform GetPlacementParent() => transform;
    }
}
