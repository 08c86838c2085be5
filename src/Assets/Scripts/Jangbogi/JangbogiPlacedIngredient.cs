/*
 * A basket slot that counts as occupied only when ingredientId is non-blank. FillFromDrag records
 * the dragged shop item, takes its trimmed ID and asks the parent JangbogiShoppingBasket for a
 * matching icon for the filled visual. ClearSlot, which is also the item button's click handler,
 * reactivates that shop item, blanks the ID and images and switches the visuals back to empty.
 * ApplyVisualState keeps the empty and filled objects and the button's interactability in step
 * with occupancy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jangbogi
{
    /// <summary>장바구니 슬롯. 클릭(담긴 상태)하면 담긴 재료를 프리팹 원래 위치에 돌려놓고 슬롯을 비웁니다.</summary>
    public class JangbogiPlacedIngredient : MonoBehaviour
    {
        /// <summary>미션 검증·장바구니 내부 매칭에 사용하는 재료 ID</summary>
        [Tooltip("미션 검증용 재료 ID. 비어 있으면 빈 슬롯입니다.")]
        public string ingredientId = string.Empty;

        [Tooltip("담겼을 때만 켜지며, 소형 장바구니 아이콘(Image)에 스프라이트를 넣고 삭제에 사용합니다.")]
        public Button itemButton;

        [Tooltip("선택) 큰 아이콘용 Image. 장바구니 바인딩의 large 소스 스프라이트를 복사합니다.")]
        public Image largeIconImage;

        [Tooltip("빈 슬롯일 때 표시(선택)")]
        public GameObject emptyVisual;

        [Tooltip("담긴 슬롯일 때 표시(선택)")]
        public GameObject filledVisual;

        /// <summary>
        /// The shop item that filled this slot. ClearSlot sets it active again so that it reappears
        /// in the shop.
        /// </summary>
        private JangbogiDraggableIngredient _sourceDraggable;

        public bool IsOccupied => !string.IsNullOrWhiteSpace(ingredientId);

        public Sprite GetPlacedIconSprite()
        {
            // The review screen gets the shop item's own Image sprite here, not the basket icon.
            return _sourceDraggable.GetComponent<Image>().sprite;
        }

        public string GetIngredientDisplayName()
        {
            return FormatIdForDisplay(ingredientId);
        }

        public static string FormatIdForDisplay(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                return string.Empty;

            id = id.Trim();
            // Each underscore-separated word gets a capital first letter and lower-case rest, and
            // the words are joined with spaces, so " fresh_APPLE " becomes "Fresh Apple". Empty
            // parts from doubled underscores are kept, which leaves a double space.
            var parts = id.Split('_');
            for (var i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length == 0)
                    continue;
                var p = parts[i];
                parts[i] = char.ToUpperInvariant(p[0]) + (p.Length > 1 ? p.Substring(1).ToLowerInvariant() : string.Empty);
            }

            return string.Join(" ", parts);
        }

        private void Awake()
        {
            // Falls back to the first Button among the children, including inactive ones.
            if (itemButton == null)
                itemButton = GetComponentInChildren<Button>(true);
            WireItemButton();
        }

        private void Start()
        {
            // Visuals follow the serialized ID, so a slot authored with an ID starts out filled.
            ApplyVisualState(IsOccupied);
        }

        private void WireItemButton()
        {
            if (itemButton == null)
                return;
            // Removing before adding keeps exactly one listener, even though both Awake and
            // FillFromDrag call this.
            itemButton.onClick.RemoveListener(OnClickRemoveFromBasket);
            itemButton.onClick.AddListener(OnClickRemoveFromBasket);
        }

        public void FillFromDrag(JangbogiDraggableIngredient source)
        {
            if (source == null)
                return;

            _sourceDraggable = source;
            ingredientId = source.ingredientId?.Trim() ?? string.Empty;

            var basket = GetComponentInParent<JangbogiShoppingBasket>();
            Sprite large = null;
            // If the basket has no icon for this ID, large stays null and the filled visual keeps
            // its previous sprite.
            if (basket != null)
                basket.TryGetBasketIconNormalSprite(ingredientId, out large);

            if (large != null && filledVisual != null)
            {
                filledVisual .GetComponent<Image>().sprite = large;
                // SetNativeSize resizes the Image to the new sprite's pixel size.
                filledVisual .GetComponent<Image>().SetNativeSize();
            }

            if (itemButton != null && itemButton.image != null)
                itemButton.image.enabled = true;
            if (largeIconImage != null)
                largeIconImage.enabled = true;

            ApplyVisualState(true);
            WireItemButton();

        }

        public void ClearSlot()
        {
            if (_sourceDraggable != null)
            {
                _sourceDraggable.gameObject.SetActive(true);
                _sourceDraggable = null;
            }

            ingredientId = string.Empty;
            if (itemButton != null && itemButton.image != null)
            {
                itemButton.image.sprite = null;
                itemButton.image.enabled = false;
            }

            if (largeIconImage != null)
            {
                largeIconImage.sprite = null;
                largeIconImage.enabled = false;
            }

            ApplyVisualState(false);
        }

        private void ApplyVisualState(bool occupied)
        {
            if (emptyVisual != null)
                emptyVisual.SetActive(!occupied);
            if (filledVisual != null)
                filledVisual.SetActive(occupied);
            if (itemButton != null)
                itemButton.interactable = occupied;
        }

        public void OnClickRemoveFromBasket()
        {
            ClearSlot();
        }
    }
}
