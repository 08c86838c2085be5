/*
 * Drives a sprite-swapping UI button from Unity's pointer event interfaces: enter, exit, down and
 * up switch among normal, hover and pressed looks, each of which sets a sprite and a text height.
 * The isPressed flag is set on down and cleared on up, and it keeps enter and exit from replacing
 * the pressed look while a press is held. On release, the click fires only if the pointer is still
 * over the button's image rectangle, and the button then shows hover; otherwise it returns to
 * normal. Awake caches the Image and the text's starting anchored position, which every state
 * method reuses so that only Y changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButton : MonoBehaviour,
IPointerEnterHandler,
IPointerExitHandler,
IPointerDownHandler,
IPointerUpHandler
{
    [Header("Button Images")]
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite hoverSprite;
    [SerializeField] private Sprite pressedSprite;

    [Header("Text Position")]
    [SerializeField] private float normalTextY = 4f;
    [SerializeField] private float hoverTextY = 8f;
    /// <summary>
    /// Left unset, the pressed text sits at Y = 0, below the normal 4 and the hover 8.
    /// </summary>
    [SerializeField] private float pressedTextY;

    [Header("References")]
    [SerializeField] private TextMeshProUGUI buttonText;

    [Header("Button Event")]
    public UnityEvent onClick;

    private Image buttonImage;
    private bool isPressed;
    /// <summary>
    /// Captured once in Awake; each state copies it and overwrites only Y, so the X from the layout
    /// is kept.
    /// </summary>
    private Vector2 textOriginalPosition;

    private void Awake()
    {
        buttonImage = GetComponent<Image>();
        if (buttonImage == null)
        {
            Debug.LogError("Image 컴포넌트가 없습니다!");
        }

        if (buttonText == null)
        {
            buttonText = GetComponentInChildren<TextMeshProUGUI>();
        }

        if (buttonText != null)
        {
            textOriginalPosition = buttonText.rectTransform.anchoredPosition;
        }
    }

    private void OnEnable()
    {
        SetNormalState();
    }

    private void Start()
    {
        SetNormalState();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!isPressed)
        {
            SetHoverState();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!isPressed)
        {
            SetNormalState();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
        SetPressedState();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;

        // The release point is tested using the camera that received the press, so dragging off
        // the button before letting go cancels the click.
        if (RectTransformUtility.RectangleContainsScreenPoint(
            buttonImage.rectTransform,
            eventData.position,
            eventData.pressEventCamera))
        {
            onClick?.Invoke();
            SetHoverState();
        }
        else
        {
            SetNormalState();
        }
    }

    private void SetNormalState()
    {
        if (buttonImage != null && normalSprite != null)
        {
            buttonImage.sprite = normalSprite;
            // SetNativeSize resizes the RectTransform to the sprite's pixel size, so sprites of
            // different sizes change the button's footprint.
            buttonImage.SetNativeSize();
        }

        if (buttonText != null)
        {
            Vector2 pos = textOriginalPosition;
            pos.y = normalTextY;
            buttonText.rectTransform.anchoredPosition = pos;
        }
    }

    private void SetHoverState()
    {
        if (buttonImage != null && hoverSprite != null)
        {
            buttonImage.sprite = hoverSprite;
            buttonImage.SetNativeSize();
        }

        if (buttonText != null)
        {
            Vector2 pos = textOriginalPosition;
            pos.y = hoverTextY;
            buttonText.rectTransform.anchoredPosition = pos;
        }
    }

    private void SetPressedState()
    {
        if (buttonImage != null && pressedSprite != null)
        {
            buttonImage.sprite = pressedSprite;
            buttonImage.SetNativeSize();
        }

        if (buttonText != null)
        {
            Vector2 pos = textOriginalPosition;
            pos.y = pressedTextY;
            buttonText.rectTransform.anchoredPosition = pos;
        }
    }
}
