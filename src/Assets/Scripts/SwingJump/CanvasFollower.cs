/*
 * Scrolls this RectTransform so that target stays in view. Each LateUpdate eases it toward the
 * negative of target's anchoredPosition plus offset. With smoothSpeed 5 at 60 fps, the Lerp covers
 * about 8% of the remaining gap each frame.
 */
using UnityEngine;

namespace SwingJump {
public class CanvasFollower : MonoBehaviour
{
    [SerializeField] private float smoothSpeed = 5f;
    [SerializeField] private Vector2 offset = new Vector2(0f, 0f);
    public RectTransform target;

    private RectTransform canvasRect;
    // Start is called before the first frame update
    void Start()
    {
        canvasRect = GetComponent<RectTransform>();
    }

    void LateUpdate()
    {
        if (target == null) return;
        
        Vector2 targetPosition = -target.anchoredPosition + offset;

        // 부드럽게 이동하기 위해 Lerp 사용
        canvasRect.anchoredPosition = Vector2.Lerp(
            canvasRect.anchoredPosition,
            targetPosition,
            smoothSpeed * Time.deltaTime
        );
    }
}
}
