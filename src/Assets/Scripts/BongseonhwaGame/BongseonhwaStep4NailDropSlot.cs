using UnityEngine;
using UnityEngine.UI;

namespace BongseonhwaGame
{
    /// <summary>
    /// 4단계「사발로 갈기」: 사발을 드래그해 손톱에 놓으면 하위「Active」의 결과 이미지를 켭니다.
    /// </summary>
    public class BongseonhwaStep4NailDropSlot : MonoBehaviour
    {
        /// <summary>
        /// This must be a direct child named exactly this. Without it the slot never accepts a
        /// drop.
        /// </summary>
        private const string ActiveChildName = "Active";

        private bool _filled;
        private GameObject _step;

        public bool IsFilled => _filled;

        /// <summary>하위「Active」에 붙은 결과 이미지(갈린 가루 포함). 비어 있으면 null.</summary>
        public Image ResultImage
        {
            get
            {
                if (!_filled)
                    return null;
                var activeRoot = transform.Find(ActiveChildName);
                if (activeRoot == null)
                    return null;
                // The search includes inactive children.
                return activeRoot.GetComponentInChildren<Image>(true);
            }
        }

        public void Configure(GameObject step)
        {
            _step = step;
        }

        public void ResetForStep()
        {
            // Clearing the flag makes the slot accept a drop again.
            _filled = false;
            var activeRoot = transform.Find(ActiveChildName);
            if (activeRoot != null)
                activeRoot.gameObject.SetActive(false);
        }

        /// <summary>사발(선택한 꽃으로 갈아 만든 가루) 여부는 드래그 원본에서 담당.</summary>
        public bool TryAcceptDrop()
        {
            // Each slot accepts one drop until ResetForStep is called.
            if (_filled)
                return false;

            var activeRoot = transform.Find(ActiveChildName);

            if (activeRoot == null)
                return false;

            _filled = true;
            activeRoot.gameObject.SetActive(true);
            // Configure must have been called first, otherwise _step is null and this throws after
            // the slot is already marked filled.
            _step.SendMessage("NotifyNailDropSuccess");
            return true;
        }
    }
}
