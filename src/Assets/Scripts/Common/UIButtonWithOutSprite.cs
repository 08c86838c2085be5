/*
 * Works like a sprite-swapping button, but pointer exits and cancelled releases go to a separate
 * out look instead of back to normal. Pointer enter, exit, down and up pick one of four states.
 * Every state goes through ApplySpriteAndText, which swaps the Image sprite, resizes the image to
 * that sprite, and moves the text to a fixed Y while keeping its original X. The isPressed flag
 * set on down blocks hover and out changes until release. Normal is applied only in OnEnable and
 * Start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonWithOutSprite : MonoBehaviour,
IPointerEnterHandler,
IPointerExitHandler,
IPointerDownHandler,
IPointerUpHandler
{
    [Header("Button Images")]
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite hoverSprite;
    [SerializeField] private Sprite pressedSprite;
    /// <summary>
    /// Optional; when it is unset, the out state falls back to normalSprite but still uses
    /// outTextY.
    /// </summary>
    [SerializeField] private Sprite outSprite;

    [Header("Text Position")]
    [SerializeField] private float normalTextY = 4f;
    [SerializeField] private float hoverTextY = 8f;
    [SerializeField] private float outTextY = 4f;
    [SerializeField] private float pressedTextY;

    [Header("References")]
    [SerializeField] private TextMeshProUGUI buttonText;

    [Header("Button Event")]
    public UnityEngine.Events.UnityEvent onClick;

    private Image buttonImage;
    private bool isPressed;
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
            SetOutState();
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

        // A release inside the image rectangle counts as a click and shows hover; a release
        // outside shows the out look without invoking onClick.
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
            SetOutState();
        }
    }

    private void SetNormalState()
    {
        ApplySpriteAndText(normalSprite, normalTextY);
    }

    private void SetHoverState()
    {
        ApplySpriteAndText(hoverSprite, hoverTextY);
    }

    private void SetPressedState()
    {
        ApplySpriteAndText(pressedSprite, pressedTextY);
    }

    private void SetOutState()
    {
        Sprite sprite = outSprite != null ? outSprite : normalSprite;
        ApplySpriteAndText(sprite, outTextY);
    }

    private void ApplySpriteAndText(Sprite sprite, float textY)
    {
        // A null sprite leaves the current sprite and size untouched while the text still moves,
        // so an unassigned hoverSprite changes only the text height.
        if (buttonImage != null && sprite != null)
        {
            buttonImage.sprite = sprite;
            buttonImage.SetNativeSize();
        }

        if (buttonText != null)
        {
            Vector2 pos = textOriginalPosition;
            pos.y = textY;
            buttonText.rectTransform.anchoredPosition = pos;
        }
    }
}
