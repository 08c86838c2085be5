/*
 * Makes one flower button for Step 1 selection. When the object wakes, its flower type may be
 * replaced by a number parsed from the object's name. Configure links the button to its owner,
 * enables it and hides its "Selected" child. Pressing shows that child and releasing hides it. A
 * click is passed to the owner only while the owner still has room and this button is still
 * interactable. A successful click then disables the button, so each button can be picked once per
 * Configure.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HwajeonGame
{
    public class HwajeonFlowerButtonInput : MonoBehaviour,
        IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        private Transform selectedObject;

        [SerializeField] public HwajeonFlowerType flowerType;
        private GameStep_1 _owner;

        private void Awake()
        {
            // Runs in Awake, so a numeric name overrides the flowerType set in the Inspector
            // before any Configure call.
            TryResolveFlowerTypeFromName();
        }

        public void Configure(GameStep_1 owner)
        {
            _owner = owner;
            selectedObject = transform.Find("Selected");
            Button button = GetComponent<Button>();
            button.interactable = true;
            SetSelectedVisual(false);
        }

        private void TryResolveFlowerTypeFromName()
        {
            string objName = this.gameObject.name;
            if (string.IsNullOrWhiteSpace(objName))
            {
                return;
            }

            // 이름이 숫자 enum(=HwajeonFlowerType int)일 때만 해석
            int enumValue;
            // Parses only a whole-number name that matches a defined enum value. For example, " 2
            // " trims to "2" and is used if 2 is defined. A name that is not a number, or an
            // undefined number, leaves the serialized value unchanged.
            if (int.TryParse(objName.Trim(), out enumValue) && System.Enum.IsDefined(typeof(HwajeonFlowerType), enumValue))
            {
                flowerType = (HwajeonFlowerType)enumValue;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            SetSelectedVisual(true);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            SetSelectedVisual(false);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_owner == null)
            {
                return;
            }

            if (_owner.IsSelectionFull())
            {
                return;
            }

            Button button = GetComponent<Button>();
            if (button != null && !button.interactable)
            {
                return;
            }

            // Disabled before notifying the owner, so a second click cannot select the same flower
            // twice.
            button.interactable = false;
            _owner.OnFlowerClicked(this);
        }

        private void SetSelectedVisual(bool active)
        {
            Button button = GetComponent<Button>();
            // A disabled button ignores highlight changes.
            if (button != null && !button.interactable)
            {
                return;
            }

            if (selectedObject != null)
            {
                selectedObject.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Prefers an Image on this object, then searches children, including inactive ones.
        /// </summary>
        private Image ResolveImage()
        {
            Image image = GetComponent<Image>();
            if (image != null)
            {
                return image;
            }

            return GetComponentInChildren<Image>(true);
        }

        private RawImage ResolveRawImage()
        {
            RawImage rawImage = GetComponent<RawImage>();
            if (rawImage != null)
            {
                return rawImage;
            }

            return GetComponentInChildren<RawImage>(true);
        }
    }
}
