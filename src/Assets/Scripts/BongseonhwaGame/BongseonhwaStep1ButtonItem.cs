using UnityEngine;

namespace BongseonhwaGame
{
    /// <summary>
    /// Place on each flower button prefab. Assign flower type and icon in the Inspector (per prefab).
    /// </summary>
    public class BongseonhwaStep1ButtonItem : MonoBehaviour
    {
        /// <summary>
        /// Private but serialized, so it is set per prefab in the Inspector and read only through
        /// FlowerType.
        /// </summary>
        [SerializeField] BongseonhwaFlowerType flowerType;
        public Sprite iconSprite;

        public BongseonhwaFlowerType FlowerType => flowerType;
    }
}
