/*
 * Fills the result screen with a message chosen by isMissionFail, the survival time in minutes and
 * seconds followed by a bottle count, and one icon for each completed ItemType. Icons are children
 * of completedbottleIconTransform indexed by enum value. Each can take a new sprite from
 * completedBottleSprites at the same index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ColorMatchingGame
{
    public class ResultManager : MonoBehaviour
    {
        public TextMeshProUGUI timeText;
        public TextMeshProUGUI resultMessageText;
        public Transform completedbottleIconTransform;

        [Tooltip("ItemType 순서대로 결과 병 스프라이트 (0=두견주 … 4=도소주). 자식 Image에 적용")]
        public Sprite[] completedBottleSprites;

        public void SetData(float survivalTime, int completedBottleCount, IList<ItemType> completedTargetTypes,
            bool isMissionFail)
        {
            if (resultMessageText != null)
            {
                resultMessageText.text = isMissionFail ? "실패!" : "성공!";
            }

            if (timeText != null)
            {
                // survivalTime is cast to int before dividing, so 125.7 seconds becomes 125 and
                // shows as 02:05.
                timeText.text = string.Format("{0:00}:{1:00} 동안\n술 {2}을 빚었어요!",
                    (int)survivalTime / 60, (int)survivalTime % 60, GetBottleCountText(completedBottleCount));
            }

            UpdateCompletedBottleIcons(completedTargetTypes);
        }

        /// <summary>
        /// Every child is hidden first, so icons from a previous call never linger. Each listed
        /// type then shows the child at its enum index. Types outside the child range and children
        /// without an Image are skipped. A missing or out-of-range sprite keeps the child's current
        /// sprite, and a repeated type shows the same child again.
        /// </summary>
        void UpdateCompletedBottleIcons(IList<ItemType> completedTargetTypes)
        {
            if (completedbottleIconTransform == null)
            {
                return;
            }

            for (int i = 0; i < completedbottleIconTransform.childCount; i++)
            {
                SetBottleIconVisible(completedbottleIconTransform.GetChild(i), false);
            }

            if (completedTargetTypes == null)
            {
                return;
            }

            foreach (ItemType t in completedTargetTypes)
            {
                int idx = (int)t;
                if (idx < 0 || idx >= completedbottleIconTransform.childCount)
                {
                    continue;
                }

                Transform child = completedbottleIconTransform.GetChild(idx);
                Image img = child.GetComponent<Image>();
                if (img == null)
                {
                    continue;
                }

                if (completedBottleSprites != null)
                {
                    if (idx < completedBottleSprites.Length && completedBottleSprites[idx] != null)
                    {
                        img.sprite = completedBottleSprites[idx];
                    }
                }

                SetBottleIconVisible(child, true);
            }
        }

        static void SetBottleIconVisible(Transform child, bool visible)
        {
            if (child == null)
            {
                return;
            }

            child.gameObject.SetActive(visible);
        }
        
        /// <summary>
        /// Counts 1 to 5 map to fixed words. Any other count falls back to the number, clamped at
        /// zero, with the same suffix, so 7 gives "7병" and -2 gives "0병".
        /// </summary>
        string GetBottleCountText(int completedBottleCount)
        {
            switch (completedBottleCount)
            {
                case 1:
                    return "한병";
                case 2:
                    return "두병";
                case 3:
                    return "세병";
                case 4:
                    return "네병";
                case 5:
                    return "다섯병";
                default:
                    return $"{Mathf.Max(0, completedBottleCount)}병";
            }
        }

        public void OnResetButton()
        {
            GameManager.instance.OnResetButton();
        }
    }
}
