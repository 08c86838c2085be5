/*
 * Shows one key prompt, stores its KeyInputType, and hides itself once resolved. A hit hides the
 * item at once, while a wrong input first tints its image gray and hides it half a second later.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PelveTia.GyeonwooJiknyeo
{
    public class GyeonwooKeyItem : MonoBehaviour
    {
        public TextMeshProUGUI keyText;
        public Image keyImage;

        static readonly Color ResultGray = new Color32(142, 142, 142, 255);

        [Tooltip("이 아이템에 할당된 키 타입. GyeonwooStageGroup.SetupItems()에서 랜덤 설정")]
        [SerializeField] private KeyInputType keyType;
        public KeyInputType KeyType => keyType;

        public void SetFocus(bool isTarget)
        {
        }

        /// <summary>
        /// Arrow types map to arrow glyphs and Space to the Korean word for space. Any other value
        /// falls back to its enum name.
        /// </summary>
        public static string GetDisplayText(KeyInputType type)
        {
            switch (type)
            {
                case KeyInputType.Left: return "←";
                case KeyInputType.Right: return "→";
                case KeyInputType.Up: return "↑";
                case KeyInputType.Down: return "↓";
                case KeyInputType.Space: return "스페이스";
                default: return type.ToString();
            }
        }

        public void SetKeyType(KeyInputType type, Sprite sprite = null)
        {
            // Overrides any inspector value with the last Image found among the children, inactive
            // ones included, in hierarchy order.
            keyImage = GetComponentsInChildren<Image>(true).Last();

            // The text object is hidden, so the prompt is shown by the sprite even though the text
            // is still updated.
            keyText.gameObject.SetActive(false);

            keyType = type;
            if (keyText != null)
            {
                keyText.text = GetDisplayText(type);
            }
            if (keyImage != null && sprite != null)
            {
                keyImage.sprite = sprite;
            }
            if (keyImage != null)
            {
                // Resetting to white clears the gray tint that OnWrongInput applies.
                keyImage.color = Color.white;
            }
        }

        public void OnKeyHit()
        {
            SetKeyItemInactive();
        }

        public void OnWrongInput()
        {
            if (keyImage != null)
            {
                keyImage.color = ResultGray;
            }
            // The coroutine runs on this object, so it only completes while the object stays
            // active.
            StartCoroutine(DeactivateAfterDelay(0.5f));
        }

        private IEnumerator DeactivateAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            SetKeyItemInactive();
        }

        private void SetKeyItemInactive()
        {
            gameObject.SetActive(false);
        }
    }
}
