using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PelveTia.Monaegi
{
    /// <summary>
    /// 스테이지 설정값(MonaegiKeys)으로 키 타입·이미지·배경·보더를 표시하고 입력 강조를 관리하는 슬롯 UI.
    /// 표시 방식과 타입별 이미지는 KeyType에 따라 적용 가능합니다.
    /// </summary>
    public class KeySlotUI : MonoBehaviour
    {
        [Header("표시 방식 (둘 중 하나 이상 할당)")]
        [Tooltip("키 타입을 텍스트로 표시 (←, →, 스페이스×1 등)")]
        public TextMeshProUGUI labelText;

        [Tooltip("키 타입별 아이콘. 인덱스는 KeyType enum 순서(Left=0 ~ SpaceTwice=5). 기본 형태")]
        public Image iconImage;

        /// <summary>
        /// Indexed by (int)KeyType, so SpaceTwice = 5 needs at least 6 entries. A missing or null
        /// entry hides iconImage rather than keeping the old sprite.
        /// </summary>
        public Sprite[] typeIcons;

        [Tooltip("현재 입력 인덱스일 때 highlight에 표시할 타입별 스프라이트. 인덱스=KeyType 순서")]
        public Sprite[] correctInputIcons;

        [Tooltip("잘못 입력 시 wrongHighlight에 표시할 타입별 스프라이트. 인덱스=KeyType 순서")]
        public Sprite[] wrongInputIcons;

        [Tooltip("현재 입력 대기 슬롯 강조. correctInputIcons 스프라이트가 여기 Image에 적용됨")]
        public GameObject highlight;

        [Tooltip("잘못 입력 시 표시. wrongInputIcons 스프라이트가 여기 Image에 적용됨")]
        public GameObject wrongHighlight;

        public KeyType keyType;

        /// <summary>
        /// KeyType을 설정하고 해당 텍스트·타입별 아이콘을 표시합니다.
        /// </summary>
        public void SetKeyType(KeyType type)
        {
            // 이전 강조/틀림 표시 초기화 (오브젝트 재사용 시 이전 상태가 남지 않도록)
            if (highlight != null)
                highlight.SetActive(false);
            if (wrongHighlight != null)
                wrongHighlight.SetActive(false);
            if (iconImage != null)
                iconImage.color = Color.white;
            if (labelText != null)
                labelText.color = Color.white;

            // Must be set before SetHighlight or SetWrongHighlight runs, because
            // ApplySpriteToImage picks its sprite by keyType.
            keyType = type;

            // 텍스트 표시 (TMP 사용 시)
            if (labelText != null)
                labelText.text = MonaegiKeys.GetDisplayName(type);

            // 타입별 이미지 표시 (인덱스 = KeyType enum 순서: Left=0, Right, Up, Down, SpaceOnce, SpaceTwice)
            if (iconImage != null && typeIcons != null)
            {
                int index = (int)type;
                // An out-of-range index or a null entry disables the icon, so a short array never
                // leaves the previous type's sprite showing.
                if (index >= 0 && index < typeIcons.Length && typeIcons[index] != null)
                {
                    iconImage.sprite = typeIcons[index];
                    iconImage.enabled = true;
                }
                else
                {
                    iconImage.enabled = false;
                }
            }
        }

        /// <summary>
        /// 입력 대기 중인 슬롯 강조 표시. correctInputIcons에 설정한 스프라이트가 highlight에 적용됩니다.
        /// </summary>
        public void SetHighlight(bool on)
        {
            if (highlight != null)
            {
                // The sprite is swapped only when turning on. Turning off keeps the last sprite on
                // the Image.
                if (on && correctInputIcons != null)
                    ApplySpriteToImage(correctInputIcons, highlight);
                highlight.SetActive(on);
            }
        }

        /// <summary>
        /// 키 입력 성공 Correct 트리거. Animator에 Correct 트리거 파라미터가 있어야 합니다.
        /// </summary>
        public void SetCorrectHighlight()
        {
            GetComponent<Animator>().SetTrigger("Correct");
        }

        /// <summary>
        /// 잘못 선택한 슬롯에 테두리 표시. wrongInputIcons에 설정한 스프라이트가 wrongHighlight에 적용됩니다.
        /// </summary>
        public void SetWrongHighlight(bool on)
        {
            // Hides the waiting highlight so it never shows together with the wrong one. Turning
            // wrong off does not bring it back.
            if (on && highlight != null)
                highlight.SetActive(false);
            if (wrongHighlight != null)
            {
                if (on && wrongInputIcons != null)
                    ApplySpriteToImage(wrongInputIcons, wrongHighlight);
                wrongHighlight.SetActive(on);
            }
        }

        private void ApplySpriteToImage(Sprite[] sprites, GameObject target)
        {
            if (target == null || sprites == null)
                return;
            // Checks the object itself first, then its children, so the Image may sit under the
            // highlight object.
            Image img = target.GetComponent<Image>() ?? target.GetComponentInChildren<Image>();
            if (img == null)
                return;
            int index = (int)keyType;
            // Unlike SetKeyType, a missing sprite here leaves the Image's current sprite and
            // enabled state unchanged.
            if (index >= 0 && index < sprites.Length && sprites[index] != null)
            {
                img.sprite = sprites[index];
                img.enabled = true;
            }
        }
    }
}
